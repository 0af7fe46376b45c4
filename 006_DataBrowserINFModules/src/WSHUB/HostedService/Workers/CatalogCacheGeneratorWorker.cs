using DataBrowser.Interfaces.Workers;

namespace WSHUB.HostedService.Workers;

/// <summary>
/// Generates the catalog cache.
/// </summary>
public class CatalogCacheGeneratorWorker : ICatalogCacheGeneratorWorker
{
}
