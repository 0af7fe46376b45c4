using DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;

namespace DataBrowserAPI.JsonStat.Converters.Factories;

/// <summary>
/// Creates converters from a data table to JSON-stat.
/// </summary>
public class FromDataTableToJsonStatConverterFactory : IFromDataTableToJsonStatConverterFactory
{
}
