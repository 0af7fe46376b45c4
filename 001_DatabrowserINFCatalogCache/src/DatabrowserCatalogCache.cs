/*
 * Stores and retrieves catalog tree JSON per node and language through an ICacheFile. The cache
 * lifetime comes from configuration and is overridden by the TtlCatalog of the node named by the
 * request context. Add and GetAsync resolve that lifetime in the same way and skip the file store
 * when it is zero, so a zero lifetime turns off both writing and reading. ClearCacheAsync deletes
 * files for the given nodes and languages, or for all of them, and ClearNodeCacheAsync narrows
 * this to one pair. The configuration value is read once in the constructor, so later option
 * changes do not reach an existing instance.
 */
using DataBrowser.Domain.Entities.Nodes;
using DataBrowser.Domain.Interfaces.Repositories;
using DataBrowser.Interfaces;
using DataBrowser.Interfaces.Cache;
using DataBrowser.Interfaces.Cache.Key;
using DataBrowser.Interfaces.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Databrowser.INF.CatalogCache
{
    public class DatabrowserCatalogCache : IDatabrowserCatalogCache, IClearCache
    {
        private readonly IRepository<Node> _repository;
        private readonly IRequestContext _requestContext;
        private readonly CatalogCacheConfig _catalogCacheConfig;

        private readonly ILogger<DatabrowserCatalogCache> _logger;

        private readonly ICacheFile _cacheFileManager;

        public DatabrowserCatalogCache(
            ILogger<DatabrowserCatalogCache> logger,
            IOptionsMonitor<CatalogCacheConfig> catalogCacheConfig,
            IRequestContext requestContext,
            IRepository<Node> repository,
            ICacheFile cacheFileManager
            )
        {
            
            this._logger = logger;
            this._catalogCacheConfig = catalogCacheConfig.CurrentValue;
            this._requestContext = requestContext;
            this._repository = repository;

            if(this._catalogCacheConfig == null)
            {
                // A missing config falls back to -1, which is nonzero, so caching stays enabled
                // and only an explicit 0 disables it.
                this._catalogCacheConfig = new CatalogCacheConfig { Expiration = -1 };
            }
            this._cacheFileManager = cacheFileManager;
        }
        /// <summary>
        /// The old file for this node and language is deleted before the lifetime is checked, so
        /// when the resolved lifetime is 0 the call leaves no cached file at all.
        /// </summary>
        public async Task Add(string nodeCatalogJson, CatalogTreeCacheKey key)
        {
            //add catalog
            _cacheFileManager.DeleteCatalogJsonFromCache(
                key.NodeId,
                key.Lang);

            var expiration = _catalogCacheConfig.Expiration;

            // The override comes from the request context's node, not from key.NodeId. For
            // example, a config value of 3600 with a node TtlCatalog of 0 stores nothing, while a
            // null TtlCatalog keeps 3600.
            var node = await _repository.GetByIdAsync(_requestContext.NodeId);
            if (node != null && node.TtlCatalog.HasValue)
                expiration = node.TtlCatalog.Value;

            // Only cache if caching is wanted.
            if (expiration != 0)
            {
                _cacheFileManager.SaveCatalogCacheFile(
                       key.NodeId,
                        key.Lang,
                        nodeCatalogJson);
            }
        }

        public async Task ClearCacheAsync(List<int> nodesId = null, List<string> applicationLangs = null)
        {
            _logger.LogDebug("START ClearCacheAsync");
            // Null means every node in the repository, while an empty list deletes nothing.
            if (nodesId is null)
            {
                var nodes = await _repository.ListAllAsync();
                nodesId = nodes.Select(n => n.NodeId).ToList();
            }
            if (applicationLangs is null)
            {
                // Without languages, the single value "all" is passed to the file manager for each
                // node.
                applicationLangs = new List<string> { "all" };
            }
            // Each node is paired with each language, so 3 nodes and 2 languages give 6 delete
            // calls.
            foreach (var nodeId in nodesId)
            {
                foreach (var applicationLang in applicationLangs)
                {
                    _cacheFileManager.DeleteCatalogJsonFromCache(
                        nodeId,
                        applicationLang);
                }
            }
            _logger.LogDebug("END ClearCacheAsync");
        }

        public Task ClearNodeCacheAsync(int nodeId, String lang)
        {
            return ClearCacheAsync(new List<int> { nodeId }, new List<string> { lang });
        }

        public async Task<string> GetAsync(CatalogTreeCacheKey catalogKey)
        {
            string catalogJson = null;

            // The lifetime is resolved the same way as in Add, and the result is also passed to
            // the file manager as the expiration for the lookup.
            var expiration = _catalogCacheConfig.Expiration;

            var node = await _repository.GetByIdAsync(_requestContext.NodeId);
            if (node != null && node.TtlCatalog.HasValue)
                expiration = node.TtlCatalog.Value;

            // Only retrieve from cache if caching is wanted.
            if (expiration != 0)
                catalogJson = _cacheFileManager.GetCatalogJsonFromCache(
                    catalogKey.NodeId, 
                    catalogKey.Lang, 
                    expiration);

            // Null is returned when the lifetime is 0; otherwise the method returns whatever the
            // file manager returned.
            return catalogJson;
        }
    }
}
