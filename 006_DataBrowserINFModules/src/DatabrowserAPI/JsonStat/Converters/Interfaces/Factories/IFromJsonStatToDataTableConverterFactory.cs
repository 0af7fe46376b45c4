namespace DataBrowserAPI.JsonStat.Converters.Interfaces.Factories;

/// <summary>
/// Creates converters from JSON-stat to a data table.
/// </summary>
public interface IFromJsonStatToDataTableConverterFactory
{
}
