using DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;

namespace DataBrowserAPI.JsonStat.Converters.Factories;

/// <summary>
/// Creates converters from JSON-stat to a data table.
/// </summary>
public class FromJsonStatToDataTableConverterFactory : IFromJsonStatToDataTableConverterFactory
{
}
