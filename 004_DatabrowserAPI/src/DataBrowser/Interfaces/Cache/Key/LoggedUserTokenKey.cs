namespace DataBrowser.Interfaces.Cache.Key;

/// <summary>
/// Memory cache key of a logged user's token.
/// </summary>
public static class LoggedUserTokenKey
{
    public static string CacheKey(string userId)
    {
        return $"LoggedUserToken:{userId}";
    }
}
