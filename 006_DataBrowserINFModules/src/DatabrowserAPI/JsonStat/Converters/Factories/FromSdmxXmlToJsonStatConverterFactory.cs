using DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;

namespace DataBrowserAPI.JsonStat.Converters.Factories;

/// <summary>
/// Creates converters from SDMX-ML to JSON-stat.
/// </summary>
public class FromSdmxXmlToJsonStatConverterFactory : IFromSdmxXmlToJsonStatConverterFactory
{
}
