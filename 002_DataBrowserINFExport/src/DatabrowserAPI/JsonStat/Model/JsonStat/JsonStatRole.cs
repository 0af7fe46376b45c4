using System.Collections.Generic;

namespace DataBrowserAPI.JsonStat.Model.JsonStat;

/// <summary>
/// The ids of the dimensions that play a role; only the time role is read.
/// </summary>
public class JsonStatRole
{
    public List<string> Time { get; set; } = new();
}
