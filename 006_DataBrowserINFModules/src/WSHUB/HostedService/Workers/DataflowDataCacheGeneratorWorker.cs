using DataBrowser.Interfaces.Workers;

namespace WSHUB.HostedService.Workers;

/// <summary>
/// Generates the dataflows' data cache.
/// </summary>
public class DataflowDataCacheGeneratorWorker : IDataflowCacheGeneratorWorker
{
}
