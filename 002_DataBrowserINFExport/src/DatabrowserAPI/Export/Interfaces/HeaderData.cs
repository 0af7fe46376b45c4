namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// The header grid of some dimensions: [element, dimension] for sections and rows, [dimension, element] for columns.
/// </summary>
public class HeaderData
{
    public HeaderValue[,] HeaderValues { get; set; }
}
