/*
 * One error item from a failed API reply: the path it concerns and its message.
 */
namespace TortaTor.BusinessLogic.Data
{
    public class Error
    {
        public string Path { get; set; }
        public string Message { get; set; }
    }
}
