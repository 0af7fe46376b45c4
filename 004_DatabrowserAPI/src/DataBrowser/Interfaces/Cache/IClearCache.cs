namespace DataBrowser.Interfaces.Cache;

/// <summary>
/// Clears cached entries by node and language.
/// </summary>
public interface IClearCache
{
    Task ClearCacheAsync(List<int> nodesId = null, List<string> applicationLangs = null);

    Task ClearNodeCacheAsync(int nodeId, string lang);
}
