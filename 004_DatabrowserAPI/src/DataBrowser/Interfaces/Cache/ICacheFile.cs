namespace DataBrowser.Interfaces.Cache;

/// <summary>
/// Catalog JSON kept in files, one per node and language.
/// </summary>
public interface ICacheFile
{
    /// <summary>
    /// Deletes the node's file for the language; lang "all" deletes every language of the node.
    /// </summary>
    void DeleteCatalogJsonFromCache(int nodeId, string lang);

    void SaveCatalogCacheFile(int nodeId, string lang, string catalogJson);

    /// <summary>
    /// The stored JSON, or null when absent or older than expiration seconds (-1: never expires).
    /// </summary>
    string GetCatalogJsonFromCache(int nodeId, string lang, int expiration);
}
