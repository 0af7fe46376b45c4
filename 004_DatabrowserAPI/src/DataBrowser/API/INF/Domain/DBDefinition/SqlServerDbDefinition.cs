/*
 * Supplies SQL Server connection details to the data-access layer, read from one injected
 * VersionedDatabaseConfig: connection string, schema and version. Every connection-string method
 * returns the same configured string, so all nodes share a single SQL Server database.
 */
using System;
using DatabrowserAPI.INF.Domain.Configuration;
using DatabrowserAPI.Interfaces.Database;
using Microsoft.Extensions.Logging;

namespace DataBrowser.API.INF.Domain.DBDefinition;

public class SqlServerDbDefinition : IDBDefinition
{
    private readonly ILogger<SqlServerDbDefinition> _logger;

    private readonly VersionedDatabaseConfig _databaseConfig;

    public SqlServerDbDefinition(ILoggerFactory loggerFactory, VersionedDatabaseConfig databaseConfig)
    {
        _logger = loggerFactory.CreateLogger<SqlServerDbDefinition>();
        _databaseConfig = databaseConfig;
    }

    public string GetConnectionString()
    {
        return _databaseConfig.ConnectionString;
    }

    /// <summary>
    /// Both arguments are ignored, so any node code or directory gets the configured connection
    /// string.
    /// </summary>
    public string GetConnectionStringByNodeCode(string nodeCode,
        string storageDirectory)
    {
        return _databaseConfig.ConnectionString;
    }

    public string GetConnectionStringByNodeId(int nodeId, string storageDirectory)
    {
        return _databaseConfig.ConnectionString;
    }

    public DataAccessProviderType GetProviderType()
    {
        return DataAccessProviderType.SQLSERVER;
    }
    public string GetSchema()
    {
        return _databaseConfig.Schema;
    }

    public int GetVersion()
    {
        return _databaseConfig.Version;
    }

}
