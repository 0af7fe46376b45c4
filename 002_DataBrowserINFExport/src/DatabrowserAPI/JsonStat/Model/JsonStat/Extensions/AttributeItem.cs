namespace DataBrowserAPI.JsonStat.Model.JsonStat.Extensions;

/// <summary>
/// One value of an attribute.
/// </summary>
public class AttributeItem
{
    public string Id { get; set; }
    public string Name { get; set; }
}
