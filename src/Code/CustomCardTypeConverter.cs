/*
 * Reads a JSON card type string and turns every underscore into a space, so "A_B" becomes "A B".
 * It is read-only: writing throws.
 */
using System;
using Newtonsoft.Json;

namespace TortaTor.BusinessLogic.Code
{
    public class CustomCardTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(string);

        /// <summary>
        /// A null JSON value stays null.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Non-string tokens such as numbers are turned into text by ToString before the
            // replacement.
            return reader.Value?.ToString()
                         .Replace('_', ' ');
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
