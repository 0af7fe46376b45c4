/*
 * Tests the catalog cache against the database and storage directory of an InfrastructureHost.
 * Each test stores its nodes first, because expiry and caching depend on each node's TtlCatalog,
 * then adds entries under node and language keys and reads them back. Age sets a cached file's
 * write time two hours back, so expiry is tested without waiting; it relies on entries being files
 * at CatalogCache/<node>/<lang>.json under the storage directory.
 */
using DataBrowser.DB.EFCore.Context;
using DataBrowser.Domain.Entities.Nodes;
using DataBrowser.Interfaces.Cache;
using DataBrowser.Interfaces.Cache.Key;
using Tests.Modules;

namespace Tests.CatalogCache;

public class CatalogCacheTests
{
    private static InfrastructureHost HostWithNodes(int expiration, params Node[] nodes)
    {
        var host = new InfrastructureHost(expiration: expiration);
        var context = host.Get<DatabaseContext>();
        context.Database.EnsureCreated();
        context.Nodes.AddRange(nodes);
        context.SaveChanges();
        return host;
    }

    private static CatalogTreeCacheKey Key(int nodeId, string lang) => new() { NodeId = nodeId, Lang = lang };

    private static void Age(InfrastructureHost host, int nodeId, string lang) =>
        File.SetLastWriteTimeUtc(Path.Combine(host.StorageDirectory, "CatalogCache", nodeId.ToString(), lang + ".json"),
            DateTime.UtcNow.AddHours(-2));

    [Fact]
    public async Task AddedCatalogReadsBackUnlessTheNodeTurnsCachingOffOrItExpired()
    {
        // Node 1 uses the configured expiration of 60, while node 2 sets TtlCatalog to 0, which
        // the test expects to turn caching off.
        using var host = HostWithNodes(60, new Node { NodeId = 1 }, new Node { NodeId = 2, TtlCatalog = 0 });
        var cache = host.Get<IDatabrowserCatalogCache>();

        host.Request.NodeId = 1;
        await cache.Add("{\"catalog\":1}", Key(1, "en"));
        Assert.Equal("{\"catalog\":1}", await cache.GetAsync(Key(1, "en")));

        // A two-hour-old file counts as expired under an expiration of 60, so GetAsync gives null.
        Age(host, 1, "en");
        Assert.Null(await cache.GetAsync(Key(1, "en")));

        host.Request.NodeId = 2;
        // A file saved directly for node 2 must not survive the Add: with caching off, neither the
        // cache nor the file store returns anything afterwards.
        host.Get<ICacheFile>().SaveCatalogCacheFile(2, "en", "{\"stale\":2}");
        await cache.Add("{\"catalog\":2}", Key(2, "en"));
        Assert.Null(await cache.GetAsync(Key(2, "en")));
        Assert.Null(host.Get<ICacheFile>().GetCatalogJsonFromCache(2, "en", -1));
    }

    [Fact]
    public async Task TheNodeTtlOverridesTheConfigurationAndMinusOneNeverExpires()
    {
        // The configuration says 0 but the node says -1; the aged entry still reads back, so the
        // node's value wins and -1 never expires.
        using var host = HostWithNodes(0, new Node { NodeId = 1, TtlCatalog = -1 });
        var cache = host.Get<IDatabrowserCatalogCache>();
        host.Request.NodeId = 1;

        await cache.Add("{}", Key(1, "en"));
        Age(host, 1, "en");

        Assert.Equal("{}", await cache.GetAsync(Key(1, "en")));
    }

    [Fact]
    public async Task ClearingANodeLanguageRemovesOnlyItAndClearingAllRemovesEveryNodeAndLanguage()
    {
        using var host = HostWithNodes(-1, new Node { NodeId = 1 }, new Node { NodeId = 2 });
        var cache = host.Get<IDatabrowserCatalogCache>();
        var keys = new[] { Key(1, "en"), Key(1, "it"), Key(2, "en"), Key(2, "it") };
        foreach (var key in keys)
            await cache.Add($"{key.NodeId}{key.Lang}", key);
        async Task<List<string>> ReadAll()
        {
            var read = new List<string>();
            foreach (var key in keys)
                read.Add(await cache.GetAsync(key));
            return read;
        }

        await cache.ClearNodeCacheAsync(1, "en");
        // Only node 1 in English is gone; node 1's other language and both of node 2's stay.
        Assert.Equal(new[] { null, "1it", "2en", "2it" }, await ReadAll());

        await cache.ClearCacheAsync();
        Assert.All(await ReadAll(), Assert.Null);
    }
}
