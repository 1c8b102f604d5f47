using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZALSALIN.DocGen.Converters
{
    /// <summary>
    /// Reads a date in any form DateTime.Parse takes and writes it in the round-trip ("o") form.
    /// </summary>
    public class JsonDateTimeConverter : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return DateTime.Parse(reader.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
