using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataBrowserAPI.JsonStat.Model.JsonStat;

/// <summary>
/// Reads a category index given as an array of codes or as an object of code to position.
/// </summary>
public class CategoryIndexConverter : JsonConverter<Dictionary<string, int>>
{
    public override bool CanWrite => false;

    public override Dictionary<string, int> ReadJson(JsonReader reader, Type objectType, Dictionary<string, int> existingValue,
        bool hasExistingValue, JsonSerializer serializer)
    {
        JToken token = JToken.Load(reader);
        return token is JArray codes
            ? codes.Select((code, position) => (code: (string)code, position)).ToDictionary(c => c.code, c => c.position)
            : token.ToObject<Dictionary<string, int>>();
    }

    public override void WriteJson(JsonWriter writer, Dictionary<string, int> value, JsonSerializer serializer) =>
        throw new NotSupportedException();
}
