/*
 * Holds one report item's outcome (Id, Result, Message and an optional Target) and converts it to
 * and from a flat JSON object. ToSdmxJson wraps a JsonTextWriter around a StringBuilder and hands
 * off to WriteToSdmxJson, which writes all four properties every time, with Target as a nested
 * object or null. FromSdmxJson reads the same property names back, so its output can be parsed
 * again by this class. Target does its own nested reading and writing through TargetType.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;

namespace RMDataProvider.Model.DTO
{
    [Serializable]
    public class ReportItemResult : RMUtil.DTO.ItemResult, ISdmxJsonConvertible
    {

        public ReportItemResult()
        {
        }

        public ReportItemResult(String Id, Boolean Result) : base(Id, Result)
        {
        }

        public TargetType Target { get; set; }

        /// <summary>
        /// Fields missing from the input, or null in it, keep their current values, so this parses
        /// onto an existing object rather than resetting it.
        /// </summary>
        public new void FromSdmxJson(String sdmxJson)
        {
            JObject jsonObject = JObject.Parse(sdmxJson);
            JToken token = jsonObject.SelectToken("Id");
            if (token != null && token.Type != JTokenType.Null)
            {
                this.Id = token.ToString().Trim();
            }
            token = jsonObject.SelectToken("Result");
            if (token != null)
            {
                // Result is parsed whenever the property exists, so any text other than true or
                // false (case ignored) makes Boolean.Parse throw a FormatException.
                this.Result = Boolean.Parse(token.ToString().Trim());
            }
            token = jsonObject.SelectToken("Message");
            if (token != null && token.Type != JTokenType.Null)
            {
                this.Message = token.ToString().Trim();
            }
            token = jsonObject.SelectToken("Target");
            if (token != null && token.Type != JTokenType.Null)
            {
                // A new TargetType replaces any existing one, and the nested token is turned back
                // into text so TargetType can parse it with its own FromSdmxJson.
                this.Target = new TargetType();
                this.Target.FromSdmxJson(token.ToString().Trim());
            }
        }

        public new String ToSdmxJson()
        {
            StringBuilder sb = new StringBuilder();
            // Disposing the writer flushes its output into sb before the string is read.
            using (JsonTextWriter writer = new JsonTextWriter(new System.IO.StringWriter(sb)))
            {
                WriteToSdmxJson(writer);
            }
            return sb.ToString();
        }

        public new void WriteToSdmxJson(JsonWriter writer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("Id");
            writer.WriteValue(this.Id);
            writer.WritePropertyName("Result");
            writer.WriteValue(this.Result);
            writer.WritePropertyName("Message");
            writer.WriteValue(this.Message);
            writer.WritePropertyName("Target");
            // When Target is absent it is still written, as an explicit null, so the output always
            // has the same four properties.
            if (this.Target != null)
            {
                this.Target.WriteToSdmxJson(writer);
            }
            else
            {
                writer.WriteNull();
            }
            writer.WriteEndObject();
        }
    }
}
