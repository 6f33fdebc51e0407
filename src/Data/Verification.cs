/*
 * Outcome of checking a card or chip against the verification endpoint. Reason stays null when the
 * server sends none and becomes OTHER for unknown values. CardType has its underscores replaced by
 * spaces. The validity dates are kept as raw strings and are not parsed.
 */
using System;
using System.Collections.Generic;
using TortaTor.BusinessLogic.Code;
using Newtonsoft.Json;

namespace TortaTor.BusinessLogic.Data
{
    public class Verification
    {
        public int Id { get; set; }

        public DateTime CreatedOn { get; set; }

        public string ChipNumber { get; set; }
        
        public string CardNumber { get; set; }
        
        public string Mode { get; set; }
        
        public int DiscountId { get; set; }
        
        public VerificationResult Result { get; set; }

        [JsonConverter(typeof(CustomDenialReasonEnumConverter))]
        public DenialReason? Reason { get; set; }

        [JsonConverter(typeof(CustomCardTypeConverter))]
        public string CardType { get; set; }

        public string ValidFrom { get; set; }

        public string ValidTo { get; set; }

        public PublicTransport PublicTransport { get; set; }

        public List<EligibilityError> EligibilityErrors { get; set; }
    }
}
