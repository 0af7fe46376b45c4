using System.Collections.Generic;

namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// Where each dimension id goes (sections, rows, columns, filters) and the chosen codes of the filters.
/// </summary>
public class ExportLayout
{
    public List<string> Sections { get; set; } = new();
    public List<string> Rows { get; set; }
    public List<string> Cols { get; set; }
    public List<string> Filters { get; set; }

    /// <summary>
    /// Dimension id to the codes kept, comma separated.
    /// </summary>
    public Dictionary<string, string> FiltersValue { get; set; }
    public List<string> PrimaryDimValues { get; set; }
    public List<string> SecondaryDimValues { get; set; }
}
