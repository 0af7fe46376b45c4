namespace DatabrowserAPI.Interfaces.Database;

/// <summary>
/// Where a database lives and which provider reads it.
/// </summary>
public interface IDBDefinition
{
    string GetConnectionString();
    string GetConnectionStringByNodeCode(string nodeCode, string storageDirectory);
    string GetConnectionStringByNodeId(int nodeId, string storageDirectory);
    DataAccessProviderType GetProviderType();
    string GetSchema();
    int GetVersion();
}
