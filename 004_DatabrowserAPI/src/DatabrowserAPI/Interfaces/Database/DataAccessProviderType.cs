namespace DatabrowserAPI.Interfaces.Database;

/// <summary>
/// Database provider of a definition.
/// </summary>
public enum DataAccessProviderType
{
    SQLSERVER,
    SQLITE
}
