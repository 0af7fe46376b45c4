using DataBrowser.Interfaces.Workers;

namespace WSHUB.HostedService.Workers;

/// <summary>
/// Generates the dashboards' data cache.
/// </summary>
public class DashboardDataCacheGeneratorWorker : IDashboardCacheGeneratorWorker
{
}
