/*
 * Lets Newtonsoft.Json read a JSON string into DiscountType, ignoring case, so "percentage" gives
 * PERCENTAGE. It only reads, since WriteJson throws.
 */
using System;
using TortaTor.BusinessLogic.Data;
using Newtonsoft.Json;
using Serilog;

namespace TortaTor.BusinessLogic.Code
{
    public class CustomDiscountTypeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Parsing ignores case; a value that does not parse is logged and becomes OTHER.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                // A JSON null makes ToString throw, and the catch turns that into OTHER too. A
                // number such as 1 parses by value and gives AMOUNT.
                return Enum.Parse(typeof(DiscountType), reader.Value.ToString(), true);
            }
            catch (Exception e)
            {
                Log.Information(e, "Cannot deserialize {value} as DiscountType", reader.Value);
                return DiscountType.OTHER;
            }
        }

        /// <summary>
        /// CanConvert matters only when the converter is added to the serializer's converter list.
        /// When applied through a JsonConverter attribute, it is used without this check.
        /// </summary>
        public override bool CanConvert(Type objectType) => typeof(DiscountType).IsAssignableFrom(objectType);
    }
}
