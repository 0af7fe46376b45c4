/*
 * A keyed extra value with a type, per-key values and a public flag.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

public class ExtraValue
{
    public string Key { get; set; }
    public string Type { get; set; }
    public Dictionary<string, string> Values { get; set; }
    public bool IsPublic { get; set; }
}
