namespace DataBrowser.Interfaces.Database.GeometryFactory;

/// <summary>
/// Creates the geometry database.
/// </summary>
public interface IGeoDBFactory
{
}
