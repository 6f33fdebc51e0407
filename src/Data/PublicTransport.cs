/*
 * Start and end of a public transport trip. It is sent with usage reports and read back in
 * verifications and receipts.
 */
namespace TortaTor.BusinessLogic.Data
{
    public class PublicTransport
    {
        public string From { get; set; }
        public string To { get; set; }
    }
}
