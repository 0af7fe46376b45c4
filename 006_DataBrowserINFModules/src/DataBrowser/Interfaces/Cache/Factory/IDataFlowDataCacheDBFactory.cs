namespace DataBrowser.Interfaces.Cache.Factory;

/// <summary>
/// Creates the dataflow data cache database.
/// </summary>
public interface IDataFlowDataCacheDBFactory
{
}
