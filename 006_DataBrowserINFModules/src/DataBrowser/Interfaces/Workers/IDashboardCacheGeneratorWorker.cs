namespace DataBrowser.Interfaces.Workers;

/// <summary>
/// Generates the dashboards' data cache.
/// </summary>
public interface IDashboardCacheGeneratorWorker
{
}
