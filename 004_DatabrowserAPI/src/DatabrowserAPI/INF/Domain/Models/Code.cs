/*
 * Code item with an optional parent, per-key names and default flags, and selectability. Only
 * IsUnSelectable may be null.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

public class Code
{
    public string Id { get; set; }
    public string ParentId { get; set; }
    public Dictionary<string,bool> IsDefault { get; set; }
    public Dictionary<string, string> Names { get; set; }
    public bool IsSelectable { get; set; }
    public bool? IsUnSelectable { get; set; }
}
