/*
 * Maps the configured DbType text, ignoring case, to an ADO.NET connection class and returns that
 * connection unopened, so the caller must open, use and dispose it.
 */
using System;
using System.Data;
using DatabrowserAPI.INF.Domain.Configuration;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;

namespace DataBrowser.API.Dapper;

/// <summary>
/// Creates an unopened connection for the configured database type (SQLite or SqlServer).
/// </summary>
public static class ConnectionFactory
{
    public static IDbConnection CreateDbConnection(DatabaseConfig databaseConfig)
    {
        if ("SQLite".Equals(databaseConfig.DbType, StringComparison.InvariantCultureIgnoreCase))
            return new SqliteConnection(databaseConfig.ConnectionString);
        if ("SqlServer".Equals(databaseConfig.DbType, StringComparison.InvariantCultureIgnoreCase))
            return new SqlConnection(databaseConfig.ConnectionString);

        // Any other DbType ends here, null included, e.g. "Postgres" raises NotSupportedException.
        throw new NotSupportedException($"Database type {databaseConfig.DbType} is not supported");
    }
}
