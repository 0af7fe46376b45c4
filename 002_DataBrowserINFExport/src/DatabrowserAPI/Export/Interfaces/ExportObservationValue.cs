using DataBrowserAPI.JsonStat.Model;

namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// An observation placed in the sheet's data matrix, with the text of its observation attributes.
/// </summary>
public class ExportObservationValue
{
    public int Row { get; set; }
    public int Column { get; set; }
    public ObservationValue Value { get; set; }
    public string AttributeValue { get; set; }
}
