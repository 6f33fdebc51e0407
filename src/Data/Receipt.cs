/*
 * The server's record of a reported discount use, returned by POST /api/receipts. It links the
 * discount to the verification that preceded it.
 */
using System;

namespace TortaTor.BusinessLogic.Data
{
    public class Receipt
    {
        public int Id { get; set; }

        public int DiscountId { get; set; }

        public int VerificationId { get; set; }

        public DateTime IssuedOn { get; set; }

        public DateTime CreatedOn { get; set; }

        public double AmountPaid { get; set; }
        
        public PublicTransport PublicTransport { get; set; }
    }
}
