using DataBrowser.INF.ExportMetadata.Interfaces;

namespace DataBrowser.INF.ExportMetadata;

/// <summary>
/// Creates metadata exporters.
/// </summary>
public class MetadataExporterFactory : IMetadataExporterFactory
{
}
