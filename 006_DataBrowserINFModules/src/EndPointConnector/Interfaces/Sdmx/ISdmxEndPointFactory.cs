namespace EndPointConnector.Interfaces.Sdmx;

/// <summary>
/// Creates SDMX end points.
/// </summary>
public interface ISdmxEndPointFactory
{
}
