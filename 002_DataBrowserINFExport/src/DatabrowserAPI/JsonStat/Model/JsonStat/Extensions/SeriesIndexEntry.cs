using System.Collections.Generic;

namespace DataBrowserAPI.JsonStat.Model.JsonStat.Extensions;

/// <summary>
/// The series attribute values of the observations at Coordinates (a null coordinate matches any category).
/// </summary>
public class SeriesIndexEntry
{
    public int?[] Coordinates { get; set; }
    public List<int?> Attributes { get; set; }
}
