using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataBrowserAPI.JsonStat.Model.JsonStat;

/// <summary>
/// Reads the JSON-stat value, an array (position = index) or an object (position = key); a JSON null is kept as a null observation.
/// </summary>
public class ObservationValuesConverter : JsonConverter<Dictionary<long, ObservationValue>>
{
    public override bool CanWrite => false;

    public override Dictionary<long, ObservationValue> ReadJson(JsonReader reader, Type objectType,
        Dictionary<long, ObservationValue> existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        JToken token = JToken.Load(reader);
        IEnumerable<(long position, JToken value)> values = token is JArray array
            ? array.Select((value, position) => ((long)position, value))
            : ((JObject)token).Properties().Select(p => (long.Parse(p.Name, CultureInfo.InvariantCulture), p.Value));
        return values.ToDictionary(v => v.position, v => ToObservationValue(v.value));
    }

    /// <summary>
    /// A text that reads as a number (such as "NaN") also gives the number.
    /// </summary>
    private static ObservationValue ToObservationValue(JToken value) => value.Type switch
    {
        JTokenType.Null => new ObservationValue { IsNull = true },
        JTokenType.String => new ObservationValue
        {
            String = (string)value,
            Double = double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : null
        },
        _ => new ObservationValue { Double = (double)value, String = value.ToString() }
    };

    public override void WriteJson(JsonWriter writer, Dictionary<long, ObservationValue> value, JsonSerializer serializer) =>
        throw new NotSupportedException();
}
