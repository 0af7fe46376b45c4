namespace DataBrowserAPI.Utility;

/// <summary>
/// What a per-node SQLite file holds; each use has its own file.
/// </summary>
public enum NodeCodeUse
{
    IndicatorSystemSqlite,
    UserSqlite
}
