namespace DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;

/// <summary>
/// Creates converters from a data table to JSON-stat.
/// </summary>
public interface IFromDataTableToJsonStatConverterFactory
{
}
