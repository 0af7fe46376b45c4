namespace DataBrowser.Interfaces.Configuration;

/// <summary>
/// Expiration of cached catalogs in seconds (-1: never expires, 0: no caching).
/// </summary>
public class CatalogCacheConfig
{
    public int Expiration { get; set; }
}
