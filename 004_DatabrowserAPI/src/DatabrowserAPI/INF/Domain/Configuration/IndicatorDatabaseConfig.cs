/*
 * Adds no members to VersionedDatabaseConfig; indicator settings get their own type.
 */
namespace DatabrowserAPI.INF.Domain.Configuration;

public class IndicatorDatabaseConfig : VersionedDatabaseConfig
{
}
