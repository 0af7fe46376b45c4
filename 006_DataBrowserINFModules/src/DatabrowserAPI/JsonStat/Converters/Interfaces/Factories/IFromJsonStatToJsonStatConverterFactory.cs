namespace DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;

/// <summary>
/// Creates converters from JSON-stat to JSON-stat.
/// </summary>
public interface IFromJsonStatToJsonStatConverterFactory
{
}
