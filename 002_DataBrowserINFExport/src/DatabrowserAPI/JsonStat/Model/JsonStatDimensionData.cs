using DatabrowserAPI.INF.Domain.Constants;

namespace DataBrowserAPI.JsonStat.Model;

/// <summary>
/// What an export needs of one dimension: its label, its place in the dataset's ids and its size.
/// </summary>
public class JsonStatDimensionData
{
    public string Id { get; set; }
    public string Label { get; set; }
    public int DataPosition { get; set; }
    public int Size { get; set; }
    public bool IsVariationDimension => Id.ToUpperInvariant() == Variation.DimensionInvariant;
}
