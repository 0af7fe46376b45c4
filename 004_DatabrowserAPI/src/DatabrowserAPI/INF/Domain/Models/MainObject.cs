/*
 * Abstract base with an id, per-key names and descriptions, and extra values; Codelist extends it.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

public abstract class MainObject
{
    public string Id { get; set; }
    public Dictionary<string, string> Names { get; set; }
    public Dictionary<string, string> Descriptions { get; set; }
    public List<ExtraValue> Extras { get; set; }
}
