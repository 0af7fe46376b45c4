using System.Collections.Generic;
using System.Linq;
using DataBrowserAPI.JsonStat.Model.JsonStat.Extensions;
using Newtonsoft.Json;

namespace DataBrowserAPI.JsonStat.Model.JsonStat;

/// <summary>
/// A JSON-stat 2.0 dataset; observations are keyed by position, row-major with the last dimension fastest.
/// </summary>
public class JsonStatDataset
{
    public string Label { get; set; }
    public List<string> Id { get; set; }
    public List<int> Size { get; set; }
    public JsonStatRole Role { get; set; } = new();
    public Dictionary<string, JsonStatDimension> Dimension { get; set; }
    [JsonConverter(typeof(ObservationValuesConverter))]
    public Dictionary<long, ObservationValue> Value { get; set; }
    public JsonStatExtension Extension { get; set; } = new();

    public static JsonStatDataset Deserialize(string json) => JsonConvert.DeserializeObject<JsonStatDataset>(json);

    public int DimensionPosition(string id) => Id.IndexOf(id);

    public int DimensionSize(string id) => Size[DimensionPosition(id)];

    /// <summary>
    /// The category position in each dimension; every entry is null for a position outside the cube.
    /// </summary>
    public int?[] PositionToCoordinates(long position)
    {
        var coordinates = new int?[Id.Count];
        if (position < 0 || position >= Size.Aggregate(1L, (product, size) => product * size))
            return coordinates;
        for (int i = Id.Count - 1; i >= 0; i--)
        {
            coordinates[i] = (int)(position % Size[i]);
            position /= Size[i];
        }
        return coordinates;
    }
}
