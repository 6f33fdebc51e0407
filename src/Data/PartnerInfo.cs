/*
 * Partner account data from /api/partner. Once fetched, Discounts holds only active discounts, and
 * the whole object is cached.
 */
using System.Collections.Generic;

namespace TortaTor.BusinessLogic.Data
{
    public class PartnerInfo
    {
        public string Name { get; set; }
        public bool AmountPaidReporting { get; set; }
        public string LanguageCode { get; set; }
        public List<Discount> Discounts { get; set; }
    }
}
