/*
 * Keeps one token string per user in an in-memory cache. Each method derives the key from the user
 * id through LoggedUserTokenKey.CacheKey, so add, get and remove all reach the same entry.
 */
using Databrowser.INF.AuthMemory.Interface;
using DataBrowser.Interfaces.Cache.Key;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Databrowser.INF.AuthMemory;

public class AuthMemoryContainer : IAuthMemoryContainer
{
    private readonly ILogger<AuthMemoryContainer> _logger;
    private readonly IMemoryCache _memoryCache;

    public AuthMemoryContainer(ILoggerFactory loggerFactory, IMemoryCache memoryCache)
    {
        _memoryCache = memoryCache;
        _logger = loggerFactory.CreateLogger<AuthMemoryContainer>();
    }

    public void AddToken(string userId, string token)
    {
        var tokenKey = LoggedUserTokenKey.CacheKey(userId);
        // Set replaces any earlier token for this user, and no expiration options are passed.
        _memoryCache.Set(tokenKey, token);
    }

    public string? GetToken(string userId)
    {
        var tokenKey = LoggedUserTokenKey.CacheKey(userId);

        if (_memoryCache.TryGetValue(tokenKey, out string? token))
        {
            return token;
        }

        // A miss is logged and returns null instead of throwing, so callers must handle a missing
        // token.
        _logger.LogDebug($"Token for user {userId} not found");
        return null;
    }

    public void RemoveToken(string userId)
    {
        var tokenKey = LoggedUserTokenKey.CacheKey(userId);
        _memoryCache.Remove(tokenKey);
    }
}
