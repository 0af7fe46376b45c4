namespace DataBrowser.Interfaces.Workers;

/// <summary>
/// Generates the catalog cache.
/// </summary>
public interface ICatalogCacheGeneratorWorker
{
}
