namespace DataBrowser.Interfaces.Cache;

/// <summary>
/// The dataflow data cache.
/// </summary>
public interface IDataflowDataCache
{
}
