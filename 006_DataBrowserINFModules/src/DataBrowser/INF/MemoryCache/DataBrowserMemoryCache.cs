using DataBrowser.Interfaces.Cache;

namespace DataBrowser.INF.MemoryCache;

/// <summary>
/// The in-memory cache.
/// </summary>
public class DataBrowserMemoryCache : IDatabrowserMemoryCache
{
}
