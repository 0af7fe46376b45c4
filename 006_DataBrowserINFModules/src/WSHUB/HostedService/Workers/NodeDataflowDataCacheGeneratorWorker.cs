using DataBrowser.Interfaces.Workers;

namespace WSHUB.HostedService.Workers;

/// <summary>
/// Generates a node's dataflow data cache.
/// </summary>
public class NodeDataflowDataCacheGeneratorWorker : INodeDataflowDataCacheGeneratorWorker
{
}
