/*
 * Database settings plus a UseMigrationScript flag for the main database.
 */
namespace DatabrowserAPI.INF.Domain.Configuration;

public class MainDatabaseConfig : DatabaseConfig
{
    public bool UseMigrationScript { get; set; }
}
