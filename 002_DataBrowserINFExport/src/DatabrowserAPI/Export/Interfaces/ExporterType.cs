namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// The file formats an exporter writes.
/// </summary>
public enum ExporterType
{
    Csv,
    Excel
}
