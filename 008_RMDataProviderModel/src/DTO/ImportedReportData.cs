/*
 * Converts an imported report, a File string plus a list of item results, to and from a JSON
 * object with the keys File and ReportItemResultList. Parsing reads each key only when present and
 * hands every array element to a new ReportItemResult. ToSdmxJson wraps the streaming
 * WriteToSdmxJson in a string buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RMDataProvider.Model.DTO
{
    [Serializable]
    public class ImportedReportData : ISdmxJsonConvertible
    {
        public String File { get; set; }
        public List<ReportItemResult> ReportItemResultList { get; set; }

        public void FromSdmxJson(string sdmxJson)
        {
            JObject data = JObject.Parse(sdmxJson);
            // If the File key is absent, File keeps its current value. A present value is trimmed,
            // so " a.xml " becomes "a.xml".
            JToken jFile = data.SelectToken("File");
            if (jFile != null)
            {
                this.File = jFile.ToString().Trim();
            }
            JToken jReportItemResultList = data.SelectToken("ReportItemResultList");
            if (jReportItemResultList != null)
            {
                List<ReportItemResult> listReportItemResult = new List<ReportItemResult>();
                // Each element goes back to JSON text for ReportItemResult to parse. The list is
                // assigned only after the loop ends, so a failing item leaves the previous list in
                // place.
                foreach (JToken itemJToken in jReportItemResultList)
                {
                    ReportItemResult itemReportItemResult = new ReportItemResult();
                    itemReportItemResult.FromSdmxJson(itemJToken.ToString().Trim());
                    listReportItemResult.Add(itemReportItemResult);
                }
                ReportItemResultList = listReportItemResult;
            }
        }

        public string ToSdmxJson()
        {
            StringBuilder sb = new StringBuilder();
            System.IO.StringWriter stringWriter = new System.IO.StringWriter(sb);
            // Disposing the writer flushes its output into sb, which is why sb is read only after
            // the using block.
            using (JsonWriter writer = new JsonTextWriter(stringWriter))
            {
                WriteToSdmxJson(writer);
            }
            return sb.ToString();
        }

        public void WriteToSdmxJson(JsonWriter writer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("File");
            writer.WriteValue(File);
            writer.WritePropertyName("ReportItemResultList");
            writer.WriteStartArray();
            // With a null list, j < null is false, so an empty array is written.
            for (int j = 0; j < ReportItemResultList?.Count; j++)
            {
                ReportItemResultList[j].WriteToSdmxJson(writer);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        public ImportedReportData()
        {
        }
    }
}
