namespace DatabrowserAPI.JsonStat.DB.Interfaces.Factories;

/// <summary>
/// Creates the JSON-stat database.
/// </summary>
public interface IJsonStatDBFactory
{
}
