namespace DataBrowser.Interfaces;

/// <summary>
/// The host's state of the current request.
/// </summary>
public interface IRequestContext
{
    int NodeId { get; }
}
