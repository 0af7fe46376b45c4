/*
 * Checks the two SQLite database definitions against a temporary storage directory. Each gives a
 * connection string for a node code only once that node's database file exists, and the indicator
 * and user definitions send the same node code to different files. The test creates the files
 * through the utility the definitions use, so both sides agree on the path.
 */
using System.IO;
using DataBrowser.API.INF.Domain.DBDefinition;
using DatabrowserAPI.INF.Domain.Configuration;
using DatabrowserAPI.Interfaces.Database;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging.Abstractions;

namespace Tests.Common;

public class DbDefinitionTests
{
    [Fact]
    public void SqliteDefinitionsGiveEachNodeAndUseItsOwnExistingFile()
    {
        string storage = Directory.CreateTempSubdirectory().FullName;
        var config = new VersionedDatabaseConfig { ConnectionString = "Data Source=Databases/node.db" };
        IDBDefinition indicators = new SqliteDbDefinition(NullLoggerFactory.Instance, config);
        IDBDefinition users = new SqliteNodeDbDefinition(NullLoggerFactory.Instance, config);

        // Before any file exists, both definitions give null even though the configured connection
        // string is set.
        Assert.Null(indicators.GetConnectionStringByNodeCode("N1", storage));
        Assert.Null(users.GetConnectionStringByNodeCode("N1", storage));

        // The Databases folder comes from the relative Data Source in the configured connection
        // string and must exist before the empty files are written.
        Directory.CreateDirectory(Path.Combine(storage, "Databases"));
        string indicatorFile = CreateDatabaseFile(indicators, "N1", storage);
        string userFile = CreateDatabaseFile(users, "N1", storage);

        Assert.NotEqual(indicatorFile, userFile);
        Assert.StartsWith(storage, indicatorFile);
        Assert.NotNull(indicators.GetConnectionStringByNodeCode("N1", storage));
        Assert.NotNull(users.GetConnectionStringByNodeCode("N1", storage));
        Assert.Null(indicators.GetConnectionStringByNodeCode("N2", storage));

        using var connection = new SqliteConnection(indicators.GetConnectionStringByNodeCode("N1", storage));
        connection.Open();
        // Opening the returned connection string reaches the file created for N1, so the relative
        // Data Source was resolved under the storage directory.
        Assert.Equal(indicatorFile, connection.DataSource);
    }

    private static string CreateDatabaseFile(IDBDefinition definition, string nodeCode, string storage)
    {
        // The definition answers null until the file exists, so the path is taken from the same
        // utility that the definition calls.
        var use = definition is SqliteDbDefinition ? DataBrowserAPI.Utility.NodeCodeUse.IndicatorSystemSqlite : DataBrowserAPI.Utility.NodeCodeUse.UserSqlite;
        string file = DataBrowserAPI.Utility.SqliteDBUtility.GetConnectionStringBuilder(nodeCode, "Data Source=Databases/node.db", storage, use, null).DataSource;
        File.WriteAllBytes(file, Array.Empty<byte>());
        return file;
    }
}
