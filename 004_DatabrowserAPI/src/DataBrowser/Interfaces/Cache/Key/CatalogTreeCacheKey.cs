namespace DataBrowser.Interfaces.Cache.Key;

/// <summary>
/// Catalog cache key: a node and a language.
/// </summary>
public class CatalogTreeCacheKey
{
    public int NodeId { get; set; }

    public string Lang { get; set; }
}
