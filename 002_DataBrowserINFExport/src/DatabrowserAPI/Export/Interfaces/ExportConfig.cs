namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// The configured limits and CSV defaults of the exports.
/// </summary>
public class ExportConfig
{
    public int MaxExcelSheets { get; set; }
    public int MaxColsPerSheet { get; set; }
    public int MaxRowsPerSheet { get; set; }

    /// <summary>
    /// 0 writes every row.
    /// </summary>
    public int CsvMaxRows { get; set; }
    public string CsvSeparator { get; set; }
    public string CsvTextQualifier { get; set; }

    /// <summary>
    /// No limit was set.
    /// </summary>
    public bool IsNotDefined => MaxExcelSheets == 0 && MaxColsPerSheet == 0 && MaxRowsPerSheet == 0 && CsvMaxRows == 0;
}
