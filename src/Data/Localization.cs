/*
 * A discount's name and description in the language given by LanguageCode.
 */
namespace TortaTor.BusinessLogic.Data
{
    public class Localization
    {
        public string LanguageCode { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
