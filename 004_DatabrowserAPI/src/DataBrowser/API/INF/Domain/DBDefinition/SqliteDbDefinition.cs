/*
 * Finds a per-node SQLite database file for the IDBDefinition contract. SqliteDBUtility builds the
 * connection string, using NodeCodeUse.IndicatorSystemSqlite, and the string is returned only if
 * that file already exists on disk. The version comes from the injected VersionedDatabaseConfig.
 * The node-id lookup and the plain connection-string lookup throw NotImplementedException, so
 * callers go through the node-code path.
 */
using System;
using System.IO;
using DatabrowserAPI.INF.Domain.Configuration;
using DataBrowserAPI.Utility;
using DatabrowserAPI.Interfaces.Database;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using NodeCodeUse = DataBrowserAPI.Utility.NodeCodeUse;

namespace DataBrowser.API.INF.Domain.DBDefinition;

public class SqliteDbDefinition : IDBDefinition
{

    private readonly ILogger<SqliteDbDefinition> _logger;
    private readonly VersionedDatabaseConfig _databaseConfig;

    public SqliteDbDefinition(ILoggerFactory loggerFactory, VersionedDatabaseConfig databaseConfig)
    {
        _logger = loggerFactory.CreateLogger<SqliteDbDefinition>();
        _databaseConfig = databaseConfig;
    }

    public string GetConnectionStringByNodeId(int nodeId, string storageDirectory)
    {
        throw new NotImplementedException();
    }

    public DataAccessProviderType GetProviderType()
    {
        return DataAccessProviderType.SQLITE;
    }

    public int GetVersion()
    {
        return _databaseConfig.Version;
    }

    public string GetConnectionStringByNodeCode(string nodeCode, string storageDirectory)
    {
        _logger.LogDebug("Get dataflow db connection string for node : " + nodeCode);

        // The utility receives the node code, the configured connection string and the storage
        // directory; the DataSource it produces is treated as a file path below.
        SqliteConnectionStringBuilder connectionStringBuilder = SqliteDBUtility.GetConnectionStringBuilder(nodeCode
            , _databaseConfig.ConnectionString, storageDirectory, NodeCodeUse.IndicatorSystemSqlite,
            _logger);

        bool databaseExists = File.Exists(connectionStringBuilder.DataSource);

        string log = "Dataflow db for node : " + nodeCode;
        log += databaseExists ? " exists" : " does not exists";

        _logger.LogDebug(log);

        // When the file is absent the method returns null instead of a connection string, and no
        // database is created. Callers must check for null before opening a connection.
        if (!databaseExists)
            return null;

        return connectionStringBuilder.ConnectionString;
    }


    public string GetSchema()
    {
        return "";
    }

    public string GetConnectionString()
    {
        throw new NotImplementedException();
    }
}
