namespace DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;

/// <summary>
/// Creates converters from SDMX-ML to JSON-stat.
/// </summary>
public interface IFromSdmxXmlToJsonStatConverterFactory
{
}
