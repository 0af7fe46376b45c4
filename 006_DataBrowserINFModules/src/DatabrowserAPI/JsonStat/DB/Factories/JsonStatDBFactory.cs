using DatabrowserAPI.JsonStat.DB.Interfaces.Factories;

namespace DatabrowserAPI.JsonStat.DB.Factories;

/// <summary>
/// Creates the JSON-stat database.
/// </summary>
public class JsonStatDBFactory : IJsonStatDBFactory
{
}
