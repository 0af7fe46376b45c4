using DataBrowser.Interfaces.Cache;

namespace DataBrowser.INF.DataflowDataCache;

/// <summary>
/// The dataflow data cache.
/// </summary>
public class DataflowDataCacheManager : IDataflowDataCache
{
}
