using System.Collections.Generic;

namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// One header cell: a category (Id) of a dimension, its written Value, and the "dimension|position"
/// key of its attributes. A header of several dimensions lists them in Dimensions and DimensionValues.
/// </summary>
public class HeaderValue
{
    public string Id { get; set; }
    public string Dimension { get; set; }
    public string DimensionLabel { get; set; }
    public string Value { get; set; }
    public string HeaderIndex { get; set; }
    public List<string> Dimensions { get; set; } = new();
    public List<string> DimensionValues { get; set; } = new();
    public bool HasDimensions => Dimensions.Count > 0;

    /// <summary>
    /// "Dimension label{separator} value", e.g. "Territory: Italy".
    /// </summary>
    public string GetValue(string separator) => $"{DimensionLabel}{separator} {Value}";
}
