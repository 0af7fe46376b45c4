using System.IO;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;

namespace DataBrowserAPI.Utility;

/// <summary>
/// Builds the connection string of a per-node SQLite file.
/// </summary>
public static class SqliteDBUtility
{
    /// <summary>
    /// A relative Data Source lands under the storage directory; the file name gets the node code and
    /// the use, e.g. "db/data.db", node "N1" and UserSqlite give "storage/db/data_N1_UserSqlite.db".
    /// </summary>
    public static SqliteConnectionStringBuilder GetConnectionStringBuilder(string nodeCode, string connectionString,
        string storageDirectory, NodeCodeUse nodeCodeUse, ILogger logger)
    {
        var connectionStringBuilder = new SqliteConnectionStringBuilder(connectionString
            .Replace('\\', Path.DirectorySeparatorChar)
            .Replace('/', Path.DirectorySeparatorChar));

        string dataSource = Path.Combine(storageDirectory ?? "", connectionStringBuilder.DataSource);
        string fileName = $"{Path.GetFileNameWithoutExtension(dataSource)}_{nodeCode}_{nodeCodeUse}{Path.GetExtension(dataSource)}";
        connectionStringBuilder.DataSource = Path.Combine(Path.GetDirectoryName(dataSource) ?? "", fileName);

        logger?.LogDebug("Sqlite file for node " + nodeCode + " : " + connectionStringBuilder.DataSource);
        return connectionStringBuilder;
    }
}
