namespace DataBrowser.Interfaces.Workers;

/// <summary>
/// Generates a node's dataflow data cache.
/// </summary>
public interface INodeDataflowDataCacheGeneratorWorker
{
}
