namespace DataBrowser.Interfaces.Workers;

/// <summary>
/// Generates the templates' cache.
/// </summary>
public interface ITemplateCacheGeneratorWorker
{
}
