using DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;

namespace DataBrowserAPI.JsonStat.Converters.Factories;

/// <summary>
/// Creates converters from JSON-stat to JSON-stat.
/// </summary>
public class FromJsonStatToJsonStatConverterFactory : IFromJsonStatToJsonStatConverterFactory
{
}
