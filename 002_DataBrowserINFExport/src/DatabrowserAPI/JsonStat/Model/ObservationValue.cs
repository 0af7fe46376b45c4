namespace DataBrowserAPI.JsonStat.Model;

/// <summary>
/// One observation of a JSON-stat dataset: a number, a text, or null.
/// </summary>
public class ObservationValue
{
    public double? Double { get; set; }
    public string String { get; set; }
    public bool IsNull { get; set; }
}
