/*
 * A dimension with a name, label and position, its values keyed by string, and an integer index
 * per key.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

public class MarginalDimension
{
    public string Name { get; set; }
    public string Label { get; set; }
    public int Position { get; set; }
    public Dictionary<string, string> Values { get; set; }
    public Dictionary<string, int> Index { get; set; }
}
