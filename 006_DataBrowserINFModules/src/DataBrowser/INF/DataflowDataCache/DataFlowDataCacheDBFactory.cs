using DataBrowser.Interfaces.Cache.Factory;

namespace DataBrowser.INF.DataflowDataCache;

/// <summary>
/// Creates the dataflow data cache database.
/// </summary>
public class DataFlowDataCacheDBFactory : IDataFlowDataCacheDBFactory
{
}
