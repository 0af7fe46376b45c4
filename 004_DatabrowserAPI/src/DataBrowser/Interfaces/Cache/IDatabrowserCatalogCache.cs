using DataBrowser.Interfaces.Cache.Key;

namespace DataBrowser.Interfaces.Cache;

/// <summary>
/// Each node's catalog JSON per language.
/// </summary>
public interface IDatabrowserCatalogCache : IClearCache
{
    Task Add(string nodeCatalogJson, CatalogTreeCacheKey key);

    Task<string> GetAsync(CatalogTreeCacheKey catalogKey);
}
