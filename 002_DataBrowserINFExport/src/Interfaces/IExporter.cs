/*
 * Contract for an export: a JSON dataset plus parameters, layout, variation and config go in, a
 * string comes out.
 */
using DatabrowserAPI.Export.Interfaces;

namespace DataBrowser.INF.Export.Interfaces
{
	public interface IExporter
	{
		string Export(string json,
									ExportParameters parameters,
									ExportLayout layout,
									VariationParameters variationParameters,
									ExportConfig exportConfig);
	}
}
