namespace EndPointConnector.Interfaces.Sdmx;

/// <summary>
/// Creates SDMX end points of a specific kind.
/// </summary>
public interface ISdmxSpecificEndPointFactory
{
}
