namespace DataBrowser.Interfaces.Cache;

/// <summary>
/// The in-memory cache.
/// </summary>
public interface IDatabrowserMemoryCache
{
}
