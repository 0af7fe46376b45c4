namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// One category of a filter dimension, as part of the combination a sheet shows.
/// </summary>
public class FilterValue
{
    public string Dimension { get; set; }
    public string Code { get; set; }
    public string Label { get; set; }
}
