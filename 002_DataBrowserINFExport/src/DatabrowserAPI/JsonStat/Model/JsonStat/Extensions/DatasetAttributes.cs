using System.Collections.Generic;

namespace DataBrowserAPI.JsonStat.Model.JsonStat.Extensions;

/// <summary>
/// The attributes at observation, series and dataset level, and the index that gives their values.
/// </summary>
public class DatasetAttributes
{
    public List<Attribute> Observation { get; set; }
    public List<Attribute> Series { get; set; }
    public List<Attribute> DataSet { get; set; }
    public AttributesIndex Index { get; set; } = new();
}
