namespace DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;

/// <summary>
/// Creates converters from SDMX-JSON to JSON-stat.
/// </summary>
public interface IFromSdmxJsonToJsonStatConverterFactory
{
}
