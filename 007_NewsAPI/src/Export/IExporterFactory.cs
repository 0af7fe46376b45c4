/*
 * Maps a format name to the exporter that handles it.
 */
namespace News.API.Export
{
    public interface IExporterFactory
    {
        IExporter GetExporter(string format);
    }
}
