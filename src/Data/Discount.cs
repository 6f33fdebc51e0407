/*
 * One discount a partner offers, as deserialized from the partner endpoint. DataService keeps only
 * the discounts whose Active flag is set.
 */
using System.Collections.Generic;
using TortaTor.BusinessLogic.Code;
using Newtonsoft.Json;

namespace TortaTor.BusinessLogic.Data
{
    public class Discount
    {
        public long Id { get; set; }
        
        public string Name { get; set; }
        
        public string Description { get; set; }
        
        public bool PublicTransport { get; set; }
        
        /// <summary>
        /// The type is read through a custom converter rather than the default enum handling.
        /// </summary>
        [JsonConverter(typeof(CustomDiscountTypeConverter))]
        public DiscountType Type { get; set; }
        
        public decimal Value { get; set; }

        public List<string> CardTypes { get; set; }
        
        public bool Active { get; set; }

        public Restriction Restrictions { get; set; }

        /// <summary>
        /// Per-language names and descriptions for this discount.
        /// </summary>
        public List<Localization> DiscountL10ns { get; set; }
    }
}
