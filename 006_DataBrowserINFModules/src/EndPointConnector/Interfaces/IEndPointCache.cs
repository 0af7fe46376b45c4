namespace EndPointConnector.Interfaces;

/// <summary>
/// Cache of an end point's responses.
/// </summary>
public interface IEndPointCache
{
}
