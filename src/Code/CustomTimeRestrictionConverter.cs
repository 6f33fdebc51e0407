/*
 * Reads a JSON time into an "hh:mm" string for Newtonsoft.Json, dropping the seconds. It cannot
 * write.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace TortaTor.BusinessLogic.Code
{
    public class CustomTimeRestrictionConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Keeps hours and minutes, so "08:30:00" is read as "08:30"; a JSON null stays null.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                return null;
            }

            // Text that TimeSpan cannot parse throws FormatException here, with no catch.
            // "1.02:00:00" loses its day and gives "02:00".
            return TimeSpan.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture)
                           .ToString(@"hh\:mm");
        }

        /// <summary>
        /// Every string property matches, so the converter belongs only on the time properties.
        /// </summary>
        public override bool CanConvert(Type objectType) => objectType == typeof(string);
    }
}
