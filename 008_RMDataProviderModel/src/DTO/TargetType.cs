/*
 * Reads and writes an SDMX target as JSON with Newtonsoft. FromSdmxJson parses a JSON text and
 * sets Id and ReferenceValues only where those properties are present and not null, so absent ones
 * keep their current values. WriteToSdmxJson writes the same two properties as one object to a
 * writer, in a shape FromSdmxJson reads back.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RMDataProvider.Model.DTO
{
    /// <summary>
    /// SDMX target a report item refers to: the target's id and its reference values (id to value).
    /// </summary>
    [Serializable]
    public class TargetType
    {
        public String Id { get; set; }
        public Dictionary<String, String> ReferenceValues { get; set; }

        public void FromSdmxJson(String sdmxJson)
        {
            JObject jsonObject = JObject.Parse(sdmxJson);
            JToken token = jsonObject.SelectToken("Id");
            if (token != null && token.Type != JTokenType.Null)
            {
                // Trim strips surrounding whitespace, so an Id of " DF " reads back as "DF".
                this.Id = token.ToString().Trim();
            }
            token = jsonObject.SelectToken("ReferenceValues");
            if (token != null && token.Type != JTokenType.Null)
            {
                this.ReferenceValues = token.ToObject<Dictionary<String, String>>();
            }
        }

        public void WriteToSdmxJson(JsonWriter writer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("Id");
            writer.WriteValue(this.Id);
            writer.WritePropertyName("ReferenceValues");
            writer.WriteStartObject();
            // A null ReferenceValues is written as an empty object, so the output holds both
            // properties either way.
            foreach (var referenceValue in this.ReferenceValues ?? new Dictionary<String, String>())
            {
                writer.WritePropertyName(referenceValue.Key);
                writer.WriteValue(referenceValue.Value);
            }
            writer.WriteEndObject();
            writer.WriteEndObject();
        }
    }
}
