using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DataBrowserAPI.JsonStat.Model.JsonStat;

/// <summary>
/// The categories of a dimension: code to position (JSON array or object) and code to label.
/// </summary>
public class JsonStatCategory
{
    [JsonConverter(typeof(CategoryIndexConverter))]
    public Dictionary<string, int> Index { get; set; }
    public Dictionary<string, string> Label { get; set; }

    public string CodeByPosition(long position) => Index.FirstOrDefault(code => code.Value == position).Key;

    /// <summary>
    /// JSON-stat leaves out the index of a single category and the labels that equal the codes.
    /// </summary>
    [OnDeserialized]
    internal void OnDeserialized(StreamingContext context)
    {
        Index ??= Label.Keys.Select((code, position) => (code, position)).ToDictionary(c => c.code, c => c.position);
        Label ??= Index.Keys.ToDictionary(code => code, code => code);
    }
}
