using DataBrowser.Interfaces.Database.GeometryFactory;

namespace DataBrowser.INF.GeometryDb;

/// <summary>
/// Creates the geometry database.
/// </summary>
public class GeoDBFactory : IGeoDBFactory
{
}
