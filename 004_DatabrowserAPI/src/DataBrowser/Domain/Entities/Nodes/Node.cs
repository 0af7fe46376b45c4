namespace DataBrowser.Domain.Entities.Nodes;

/// <summary>
/// A node; TtlCatalog, when set, overrides the configured catalog cache expiration (0: no caching).
/// </summary>
public class Node
{
    public int NodeId { get; set; }

    public int? TtlCatalog { get; set; }
}
