/*
 * One reason the card holder is not eligible, read into an EligibilityErrorType through a custom
 * converter.
 */
using TortaTor.BusinessLogic.Code;
using Newtonsoft.Json;

namespace TortaTor.BusinessLogic.Data
{
    public class EligibilityError
    {
        [JsonConverter(typeof(CustomEligibilityErrorTypeConverter))]
        public EligibilityErrorType Code { get; set; }
    }
}
