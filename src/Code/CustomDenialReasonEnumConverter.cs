/*
 * Reads the reason a verification was denied into a DenialReason, matching member names regardless
 * of case. A JSON null stays null for the nullable property. Text that matches no member is logged
 * and mapped to DenialReason.OTHER, so it does not fail the whole response.
 */
using System;
using TortaTor.BusinessLogic.Data;
using Newtonsoft.Json;
using Serilog;

namespace TortaTor.BusinessLogic.Code
{
    public class CustomDenialReasonEnumConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                return null;
            }

            try
            {
                // Enum.Parse also accepts numeric strings, so "3" parses to the value 3 even when
                // no member has that value.
                return Enum.Parse(typeof(DenialReason), reader.Value.ToString(), true);
            }
            catch (Exception e)
            {
                Log.Information(e, "Cannot deserialize {value} as DenialReason", reader.Value);
                return DenialReason.OTHER;
            }
        }

        public override bool CanConvert(Type objectType) => typeof(DenialReason).IsAssignableFrom(objectType);
    }
}
