/*
 * Picks an exporter by format name, ignoring case, and passes each one the injected logger
 * factory.
 */
using DataBrowser.INF.Export.Interfaces;
using Microsoft.Extensions.Logging;

namespace DataBrowser.INF.Export
{
    public class ExporterFactory : IExporterFactory
	{
        private readonly ILoggerFactory _loggerFactory;

        public ExporterFactory(ILoggerFactory loggerFactory)
		{
            _loggerFactory = loggerFactory;
        }

        public IExporter GetExporter(string format)
		{
			// A null format throws here; an unknown one such as "pdf" falls through and yields
			// null.
			switch(format.ToUpperInvariant())
			{
				case "EXCEL":
					return new ExcelExporter(_loggerFactory);
				case "CSV":
					return new CsvExporter(_loggerFactory);
			}
			return null;
		}
	}
}
