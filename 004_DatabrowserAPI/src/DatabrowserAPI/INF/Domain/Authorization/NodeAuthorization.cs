/*
 * Pairs an optional node id with an authorization string.
 */
namespace DatabrowserAPI.INF.Domain.Authorization;

public class NodeAuthorization
{
    public int? NodeId { get; set; }
    public string Authorization { get; set; }
}
