/*
 * Does the same node-code lookup as SqliteDbDefinition, but asks SqliteDBUtility for
 * NodeCodeUse.UserSqlite. The connection string is handed back only when the database file is
 * already on disk. The version comes from the injected config. Lookups by node id, or without a
 * node, throw NotImplementedException.
 */
using System;
using System.Data.Common;
using System.IO;
using DatabrowserAPI.INF.Domain.Configuration;
using DataBrowserAPI.Utility;
using DatabrowserAPI.Interfaces.Database;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using NodeCodeUse = DataBrowserAPI.Utility.NodeCodeUse;

namespace DataBrowser.API.INF.Domain.DBDefinition;

public class SqliteNodeDbDefinition : IDBDefinition
{
    private readonly ILogger<SqliteNodeDbDefinition> _logger;
    private readonly VersionedDatabaseConfig _databaseConfig;

    public SqliteNodeDbDefinition(ILoggerFactory loggerFactory, VersionedDatabaseConfig databaseConfig)
    {
        _logger = loggerFactory.CreateLogger<SqliteNodeDbDefinition>();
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

        // UserSqlite is the only difference from SqliteDbDefinition, which passes
        // IndicatorSystemSqlite. The resulting DataSource is the file path checked below.
        SqliteConnectionStringBuilder connectionStringBuilder = SqliteDBUtility.GetConnectionStringBuilder(nodeCode
            , _databaseConfig.ConnectionString, storageDirectory, NodeCodeUse.UserSqlite,
            _logger);

        bool databaseExists = File.Exists(connectionStringBuilder.DataSource);

        string log = "Dataflow db for node : " + nodeCode;
        log += databaseExists ? " exists" : " does not exists";

        _logger.LogDebug(log);

        // A node whose database file is missing gets null, and the caller has to handle that case.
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
