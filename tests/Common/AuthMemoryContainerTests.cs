/*
 * Checks that AuthMemoryContainer, backed by a MemoryCache, keeps one token per user id: a second
 * AddToken replaces the first, RemoveToken drops only that user's token, and an unknown user gives
 * null.
 */
using Databrowser.INF.AuthMemory;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;

namespace Tests.Common;

public class AuthMemoryContainerTests
{
    [Fact]
    public void KeepsOneTokenPerUser()
    {
        var container = new AuthMemoryContainer(NullLoggerFactory.Instance, new MemoryCache(new MemoryCacheOptions()));

        container.AddToken("u1", "first");
        container.AddToken("u2", "other");
        Assert.Equal("first", container.GetToken("u1"));

        container.AddToken("u1", "second");
        Assert.Equal("second", container.GetToken("u1"));

        container.RemoveToken("u1");
        Assert.Null(container.GetToken("u1"));
        Assert.Equal("other", container.GetToken("u2"));
        Assert.Null(container.GetToken("nobody"));
    }
}
