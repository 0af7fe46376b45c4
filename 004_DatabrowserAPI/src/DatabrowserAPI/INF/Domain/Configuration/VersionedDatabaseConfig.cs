/*
 * Adds a version and a schema to DatabaseConfig; the DB definition classes return both.
 */
namespace DatabrowserAPI.INF.Domain.Configuration;

public class VersionedDatabaseConfig : DatabaseConfig
{
    public int Version { get; set; }
    public string Schema { get; set; }
}
