/*
 * Maps an export format name to a new exporter, ignoring case, so "excel", "Excel" and "EXCEL" all
 * give an ExcelExporter. Any other name gives null, which callers must check.
 */
using Microsoft.Extensions.Logging;

namespace News.API.Export
{
    public class ExporterFactory : IExporterFactory
    {
        private readonly ILoggerFactory _loggerFactory;

        public ExporterFactory(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }
        
        /// <summary>
        /// Returning a new instance on each call keeps each export's workbook state separate. A
        /// null format throws on ToUpperInvariant.
        /// </summary>
        public IExporter GetExporter(string format)
        {
            switch (format.ToUpperInvariant())
            {
                case "EXCEL":
                    return new ExcelExporter(_loggerFactory);
                default:
                    return null;
            }
        }
    }
}
