namespace DataBrowserAPI.JsonStat.Model.JsonStat;

/// <summary>
/// A dimension of a JSON-stat dataset: its label and its categories.
/// </summary>
public class JsonStatDimension
{
    public string Label { get; set; }
    public JsonStatCategory Category { get; set; }
}
