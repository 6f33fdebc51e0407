/*
 * Conditions under which a discount applies, deserialized as part of each Discount. Nullable
 * numbers stay null when the JSON gives no value. Days goes through the day-name converter, so
 * unknown names drop out and a null array becomes an empty list. The time fields use their own
 * converter.
 */
using System.Collections.Generic;
using TortaTor.BusinessLogic.Code;
using Newtonsoft.Json;

namespace TortaTor.BusinessLogic.Data
{
    public class Restriction
    {
        [JsonConverter(typeof(CustomDayOfWeekConverter))]
        public List<System.DayOfWeek> Days { get; set; }

        public int Id { get; set; }
        public int? MaxAge { get; set; }
        public int? MinAge { get; set; }
        public int? MinAmount { get; set; }
        public bool NotForDiscountedItems { get; set; }
        public bool OnlyForStudents { get; set; }
        public string Other { get; set; }
        [JsonConverter(typeof(CustomTimeRestrictionConverter))] public string TimeFrom { get; set; }
        [JsonConverter(typeof(CustomTimeRestrictionConverter))] public string TimeTo { get; set; }
        public int? UsageInterval { get; set; }
        public int? UsageLimit { get; set; }
        public UsageLimitType UsageLimitType { get; set; }
        public int? MinValidity { get; set; }
    }
}
