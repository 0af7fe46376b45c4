namespace DataBrowser.INF.ExportMetadata.Interfaces;

/// <summary>
/// Creates metadata exporters.
/// </summary>
public interface IMetadataExporterFactory
{
}
