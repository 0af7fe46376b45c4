using EndPointConnector.Interfaces.Sdmx;

namespace Sister.EndPointConnector.Sdmx;

/// <summary>
/// Creates SDMX end points.
/// </summary>
public class SdmxEndPointManager : ISdmxEndPointFactory, ISdmxSpecificEndPointFactory
{
}
