/*
 * Reads a JSON array of day names into DayOfWeek values for Restriction.Days. Matching ignores
 * case and unknown names are skipped, so ["Monday", "SUNDAY", "holiday"] gives [Monday, Sunday].
 * Duplicates are kept. Writing is not supported.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TortaTor.BusinessLogic.Code
{
    public class CustomDayOfWeekConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The whole array is read through the serializer, which consumes all of its tokens and
            // leaves the reader at the end of the property.
            var dayNames = serializer.Deserialize(reader, typeof(List<string>));
            if (dayNames == null)
            {
                // A JSON null yields an empty list rather than null, so callers can enumerate Days
                // without checking for null.
                return new List<DayOfWeek>();
            }

            List<DayOfWeek> list = new List<DayOfWeek>();
            foreach (var dayName in (List<string>) dayNames)
            {
                switch (dayName.ToLower())
                {
                    case "monday":
                        list.Add(DayOfWeek.Monday);
                        break;
                    case "tuesday":
                        list.Add(DayOfWeek.Tuesday);
                        break;
                    case "wednesday":
                        list.Add(DayOfWeek.Wednesday);
                        break;
                    case "thursday":
                        list.Add(DayOfWeek.Thursday);
                        break;
                    case "friday":
                        list.Add(DayOfWeek.Friday);
                        break;
                    case "saturday":
                        list.Add(DayOfWeek.Saturday);
                        break;
                    case "sunday":
                        list.Add(DayOfWeek.Sunday);
                        break;
                }
            }

            return list;
        }

        public override bool CanConvert(Type objectType) => objectType == typeof(List<DayOfWeek>);
    }
}
