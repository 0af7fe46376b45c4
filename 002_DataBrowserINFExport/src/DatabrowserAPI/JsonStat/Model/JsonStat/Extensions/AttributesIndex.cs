using System.Collections.Generic;
using Newtonsoft.Json;

namespace DataBrowserAPI.JsonStat.Model.JsonStat.Extensions;

/// <summary>
/// Which value each attribute takes: one entry per attribute of the level, the position of its value
/// in the attribute's Values, null for none. "observation" is keyed by observation position.
/// </summary>
public class AttributesIndex
{
    [JsonProperty]
    private Dictionary<long, int?[]> Observation { get; set; } = new();
    [JsonProperty]
    private List<SeriesIndexEntry> Series { get; set; }
    [JsonProperty]
    private List<int?> DataSet { get; set; }

    public int?[] GetObservationAttributeIndex(long position) => Observation.GetValueOrDefault(position);

    public List<SeriesIndexEntry> GetSeriesAttributeIndex() => Series;

    public List<int?> GetDatasetAttributeIndex() => DataSet;
}
