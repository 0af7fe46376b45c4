using DataBrowser.Interfaces.Workers;

namespace WSHUB.HostedService.Workers;

/// <summary>
/// Generates the templates' cache.
/// </summary>
public class TemplateCacheGeneratorWorker : ITemplateCacheGeneratorWorker
{
}
