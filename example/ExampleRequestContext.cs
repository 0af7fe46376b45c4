using DataBrowser.Interfaces;

/// <summary>
/// The example host's request state: the node its calls are for.
/// </summary>
public class ExampleRequestContext : IRequestContext
{
    public int NodeId { get; set; }
}
