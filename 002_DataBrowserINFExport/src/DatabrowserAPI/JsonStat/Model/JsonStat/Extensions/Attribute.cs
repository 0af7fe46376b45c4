using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DataBrowserAPI.JsonStat.Model.JsonStat.Extensions;

/// <summary>
/// An attribute, its possible values and its relationship (such as "dimensions": the ids it depends on).
/// </summary>
public class Attribute
{
    public string Id { get; set; }
    public string Name { get; set; }
    public List<AttributeItem> Values { get; set; }
    public Dictionary<string, JToken> Relationship { get; set; }
}
