/*
 * Contract for resolving an exporter from a format name.
 */
namespace DataBrowser.INF.Export.Interfaces
{
	public interface IExporterFactory
	{
		IExporter GetExporter(string format);
	}
}
