/*
 * Turns a JSON-stat string and caller settings into the shared state that the CSV and Excel
 * exporters work from. InitExporter deserializes the dataset, stores the parameters and layout,
 * and replaces any null collection with an empty one. It then resolves variation settings, falls
 * back to a default export config, picks a number format and builds the dimension data before
 * returning the export file name. InitHiddenIndexes reads that dimension data, so it must run
 * after InitExporter.
 */
using System.Collections.Generic;
using System.Linq;
using DataBrowserAPI.JsonStat.Model.JsonStat;
using DatabrowserAPI.Export.Interfaces;

namespace DataBrowser.INF.Export
{ 
   public partial class CsvExcelExporter : ExporterBase
    {

        public CsvExcelExporter() { }

        protected string InitExporter(string json,
                                         ExportParameters parameters,
                                         ExportLayout layout,
                                         VariationParameters variation,
                                         ExportConfig exportConfig,
                                         ExporterType exporterType)
        {
            _jsonStatDataset = JsonStatDataset.Deserialize(json);
            _parameters = parameters;
            _layout = layout;
            _variation = variation;

            // Null collections become empty ones, so later code can iterate or look them up
            // without null checks.
            if (_parameters.CustomLabelFormat == null)
                _parameters.CustomLabelFormat = new Dictionary<string, string>();

			if (_parameters.CustomDimensionLabels == null)
				_parameters.CustomDimensionLabels = new Dictionary<string, string>();
			if (_layout.Rows == null)
				_layout.Rows = new List<string>();
			if (_layout.Cols == null)
				_layout.Cols = new List<string>();
			if (_layout.Filters == null)
				_layout.Filters = new List<string>();
			if (_layout.FiltersValue == null)
				_layout.FiltersValue = new Dictionary<string, string>();

			if (_layout.PrimaryDimValues == null)
				_layout.PrimaryDimValues = new List<string>();
			if (_layout.SecondaryDimValues == null)
				_layout.SecondaryDimValues = new List<string>();


			if (_parameters.HiddenDimensionValueLabels == null)
				_parameters.HiddenDimensionValueLabels = new List<string>();
			// Labels are stored upper-cased, so any code matching against them must upper-case its
			// own values too.
			_parameters.HiddenDimensionValueLabels = _parameters.HiddenDimensionValueLabels.Select(v => v.ToUpperInvariant()).ToList();
 
				// With no variation given, HasVariation depends only on whether a variation
				// dimension is found, and cyclical and trend stay off. A given variation with
				// HasVariation false leaves _variationDimension unset.
				if (_variation == null)
			{
				_variationDimension = GetVariationDimension();
				_variation = new VariationParameters()
				{
					HasVariation = _variationDimension != null,
					ShowCyclical = false,
					ShowTrend = false
				};
			}
			else if (_variation.HasVariation)
			{
				_variationDimension = GetVariationDimension();
			}

			_exportConfig = exportConfig;
			// Defaults allow up to 50 sheets of at most 100 columns by 1000 rows, and CSV output
			// of 5000 rows with comma separators.
			if (_exportConfig == null || _exportConfig.IsNotDefined)
			{
				_exportConfig = new ExportConfig()
				{
					MaxExcelSheets = 50,
					MaxColsPerSheet = 100,
					MaxRowsPerSheet = 1000,
					CsvMaxRows = 5000,
					CsvSeparator = ","
				};
			}
			// Any exporter type other than Csv gets the Excel format string.
			_formatNumberString = (exporterType == ExporterType.Csv) ?
														 GetCsvFormatString(_parameters.DecimalNumber) :
														 GetExcelFormatString(_parameters.DecimalNumber);
			// Called only after layout, parameters, variation and format are all set.
			CreateExportDimensionData();


            // Result file name
            return GetExportFileName(exporterType);
        }


				/// <summary>
				/// Every index starts out hidden; for example, 3 row elements and 2 column elements
				/// give rows {0,1,2} and columns {0,1}.
				/// </summary>
				protected void InitHiddenIndexes()
				{
						_hiddenRowsIndexes = Enumerable.Range(0, _exportDimensionData.NumberOfSectionAndRowElements).ToHashSet();
						_hiddenColumnsIndexes = Enumerable.Range(0, _exportDimensionData.NumberOfColumnElements).ToHashSet();
				}
		}


}
