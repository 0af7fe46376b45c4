/*
 * Adds no members to VersionedDatabaseConfig; geo settings get their own type.
 */
namespace DatabrowserAPI.INF.Domain.Configuration;

public class GeoDatabaseConfig : VersionedDatabaseConfig
{
}
