/*
 * Stores each node's catalog JSON as StorageDirectory/CatalogCache/{nodeId}/{lang}.json and writes
 * it whole. On read, the file's last write time gives its age and a missing file reads as null.
 * Save creates the node folder first, and delete drops one file or the whole folder.
 */
using DataBrowser.Interfaces.Cache;
using Microsoft.Extensions.Configuration;

namespace DataBrowser.AC.Caches;

/// <summary>
/// Catalog files under StorageDirectory/CatalogCache: a folder per node, a file per language.
/// </summary>
public class CacheFileManager(IConfiguration configuration) : ICacheFile
{
    /// <summary>
    /// Fixed at construction; without a StorageDirectory setting, Path.Combine throws.
    /// </summary>
    private readonly string _cacheDirectory = Path.Combine(configuration["StorageDirectory"], "CatalogCache");

    private string NodeDirectory(int nodeId) => Path.Combine(_cacheDirectory, nodeId.ToString());

    private string CatalogFile(int nodeId, string lang) => Path.Combine(NodeDirectory(nodeId), $"{lang}.json");

    public void DeleteCatalogJsonFromCache(int nodeId, string lang)
    {
        if (lang == "all")
        {
            if (Directory.Exists(NodeDirectory(nodeId)))
                Directory.Delete(NodeDirectory(nodeId), true);
        }
        else if (File.Exists(CatalogFile(nodeId, lang)))
            File.Delete(CatalogFile(nodeId, lang));
    }

    public void SaveCatalogCacheFile(int nodeId, string lang, string catalogJson)
    {
        Directory.CreateDirectory(NodeDirectory(nodeId));
        File.WriteAllText(CatalogFile(nodeId, lang), catalogJson);
    }

    public string GetCatalogJsonFromCache(int nodeId, string lang, int expiration)
    {
        var file = CatalogFile(nodeId, lang);
        if (!File.Exists(file))
            return null;
        // With expiration 60, a file written 90 seconds ago gives null; expiration 0 expires it at
        // once.
        if (expiration != -1 && File.GetLastWriteTimeUtc(file).AddSeconds(expiration) < DateTime.UtcNow)
            return null;
        return File.ReadAllText(file);
    }
}
