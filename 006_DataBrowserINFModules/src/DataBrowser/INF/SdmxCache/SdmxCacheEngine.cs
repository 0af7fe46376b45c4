using EndPointConnector.Interfaces;

namespace DataBrowser.INF.SdmxCache;

/// <summary>
/// Cache of the SDMX end points' responses.
/// </summary>
public class SdmxCacheEngine : IEndPointCache
{
}
