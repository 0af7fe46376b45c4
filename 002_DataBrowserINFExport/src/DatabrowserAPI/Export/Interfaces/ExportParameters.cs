using System.Collections.Generic;

namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// The caller's choices for one export: label formats, number format, CSV delimiters and the texts written.
/// </summary>
public class ExportParameters
{
    /// <summary>
    /// LABEL_FORMAT_SELECTOR_FORMAT_NAME, _ID or _BOTH; CustomLabelFormat overrides it per dimension id.
    /// </summary>
    public string LabelFormat { get; set; }
    public Dictionary<string, string> CustomLabelFormat { get; set; }
    public Dictionary<string, string> CustomDimensionLabels { get; set; }
    public List<string> HiddenDimensionValueLabels { get; set; }

    /// <summary>
    /// Decimals of the numbers written; a negative number writes them as they are.
    /// </summary>
    public int DecimalNumber { get; set; }
    public string DecimalSeparator { get; set; }
    public string CsvSeparator { get; set; }
    public string CsvTextQualifier { get; set; }
    public string ObservationValueLabel { get; set; }
    public string EmptyCellPlaceHolder { get; set; }
    public string ExcelLimitMessage { get; set; }
    public string ExcelRowsLimitMessage { get; set; }
    public string ExcelColumnsLimitMessage { get; set; }
    public string DatasetAttributesLabel { get; set; }
    public string SeriesAttributesLabel { get; set; }
}
