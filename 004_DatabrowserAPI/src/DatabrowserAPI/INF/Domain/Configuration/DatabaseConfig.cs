/*
 * Database type name and connection string; base of the Main and Versioned configs.
 */
namespace DatabrowserAPI.INF.Domain.Configuration;

public class DatabaseConfig
{
    public string DbType { get; set; }

    public string ConnectionString { get; set; }

}
