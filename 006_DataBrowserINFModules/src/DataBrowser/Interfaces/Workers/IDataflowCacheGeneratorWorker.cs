namespace DataBrowser.Interfaces.Workers;

/// <summary>
/// Generates the dataflows' data cache.
/// </summary>
public interface IDataflowCacheGeneratorWorker
{
}
