using DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;

namespace DataBrowserAPI.JsonStat.Converters.Factories;

/// <summary>
/// Creates converters from SDMX-JSON to JSON-stat.
/// </summary>
public class FromSdmxJsonToJsonStatConverterFactory : IFromSdmxJsonToJsonStatConverterFactory
{
}
