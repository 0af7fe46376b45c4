using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DatabrowserAPI.INF.Domain.Constants;
using DataBrowserAPI.JsonStat.Model;
using DataBrowserAPI.JsonStat.Model.JsonStat;

namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// The state of one export of a JSON-stat dataset and the helpers the CSV and Excel writers share.
/// </summary>
public abstract class ExporterBase
{
    protected JsonStatDataset _jsonStatDataset;
    protected ExportParameters _parameters;
    protected ExportLayout _layout;
    protected VariationParameters _variation;
    protected JsonStatDimension _variationDimension;
    protected ExportConfig _exportConfig;
    protected string _formatNumberString;
    protected ExportDimensionData _exportDimensionData;
    protected HashSet<int> _hiddenRowsIndexes;
    protected HashSet<int> _hiddenColumnsIndexes;

    /// <summary>
    /// One filter combination per sheet; a single null entry when the layout has no filters.
    /// </summary>
    protected List<List<FilterValue>> _filterValues;
    protected Dictionary<string, List<string>> _seriesSingleAttributes = new();
    protected Dictionary<string, string> _seriesSingleDimensionAttributes = new();
    protected ExportObservationValue[,] _dataMatrix;

    /// <summary>
    /// A new file path in the temporary folder, ".csv" or ".xlsx".
    /// </summary>
    public static string GetExportFileName(ExporterType exporterType) =>
        Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}{(exporterType == ExporterType.Csv ? ".csv" : ".xlsx")}");

    public static string GetExcelFormatString(int decimalNumber) =>
        decimalNumber < 0 ? "General" : decimalNumber == 0 ? "0" : "0." + new string('0', decimalNumber);

    protected static string GetCsvFormatString(int decimalNumber) => "F" + decimalNumber;

    protected JsonStatDimension GetVariationDimension() =>
        _jsonStatDataset.Dimension.FirstOrDefault(d => d.Key.ToUpperInvariant() == Variation.DimensionInvariant).Value;

    protected void GetVariationDimensionLabel(JsonStatDimensionData dimensionData) =>
        dimensionData.Label = _variation.VariationLabel;

    protected void CreateExportDimensionData()
    {
        _exportDimensionData = new ExportDimensionData
        {
            SectionDimensionsData = _layout.Sections.Select(CreateJsonStatDimensionData).ToList(),
            RowDimensionsData = _layout.Rows.Select(CreateJsonStatDimensionData).ToList(),
            ColumnDimensionsData = _layout.Cols.Select(CreateJsonStatDimensionData).ToList(),
            FilterDimensionsData = _layout.Filters.Select(CreateJsonStatDimensionData).ToList()
        };
    }

    private JsonStatDimensionData CreateJsonStatDimensionData(string id)
    {
        var dimensionData = new JsonStatDimensionData
        {
            Id = id,
            Label = GetDimensionLabel(id),
            DataPosition = _jsonStatDataset.DimensionPosition(id),
            Size = _jsonStatDataset.DimensionSize(id)
        };
        if (_variation.HasVariation && dimensionData.IsVariationDimension)
            GetVariationDimensionLabel(dimensionData);
        return dimensionData;
    }

    private string GetDimensionLabel(string id) =>
        _parameters.CustomDimensionLabels.GetValueOrDefault(id) ?? _jsonStatDataset.Dimension[id].Label;

    /// <summary>
    /// The header grid of the dimensions, each element a combination of their categories with the last
    /// dimension changing fastest: [element, dimension] for sections and rows, else [dimension, element].
    /// </summary>
    protected HeaderData PopulateHeader(List<string> dimensions, bool sectionsAndRows = false)
    {
        int elements = dimensions.Aggregate(1, (product, id) => product * _jsonStatDataset.DimensionSize(id));
        var headerValues = sectionsAndRows ? new HeaderValue[elements, dimensions.Count] : new HeaderValue[dimensions.Count, elements];
        for (int element = 0; element < elements; element++)
        {
            int rest = element;
            for (int i = dimensions.Count - 1; i >= 0; i--)
            {
                string id = dimensions[i];
                JsonStatCategory category = _jsonStatDataset.Dimension[id].Category;
                int size = _jsonStatDataset.DimensionSize(id);
                int position = rest % size;
                rest /= size;
                string code = category.CodeByPosition(position);
                var headerValue = new HeaderValue
                {
                    Id = code,
                    Dimension = id,
                    DimensionLabel = GetDimensionLabel(id),
                    Value = GetDimensionValueLabel(id, code, category.Label[code]),
                    HeaderIndex = $"{id}|{position}"
                };
                if (sectionsAndRows)
                    headerValues[element, i] = headerValue;
                else
                    headerValues[i, element] = headerValue;
            }
        }
        return new HeaderData { HeaderValues = headerValues };
    }

    /// <summary>
    /// Every combination of the filter dimensions' categories, the last filter changing fastest.
    /// </summary>
    protected void BuildFilterValues()
    {
        _filterValues = [null];
        if (!_layout.Filters.Any())
            return;
        _filterValues = [[]];
        foreach (string id in _layout.Filters)
        {
            JsonStatCategory category = _jsonStatDataset.Dimension[id].Category;
            _filterValues = _filterValues.SelectMany(combination => category.Index.OrderBy(c => c.Value)
                .Select(c => combination.Append(new FilterValue { Dimension = id, Code = c.Key, Label = category.Label[c.Key] }).ToList()))
                .ToList();
        }
    }

    /// <summary>
    /// True when no filter is given or each filtered dimension (by position) holds one of its kept categories.
    /// </summary>
    protected static bool AreValidCoordinates(Dictionary<int, HashSet<int>> filters, int?[] coordinates) =>
        filters == null || filters.All(f => coordinates[f.Key].HasValue && f.Value.Contains(coordinates[f.Key].Value));

    protected ExportObservationValue GetExportObservationValue(ObservationValue value, int?[] coordinates) => new()
    {
        Value = value,
        Row = GetElementIndex(_exportDimensionData.SectionDimensionsData.Concat(_exportDimensionData.RowDimensionsData), coordinates),
        Column = GetElementIndex(_exportDimensionData.ColumnDimensionsData, coordinates)
    };

    private static int GetElementIndex(IEnumerable<JsonStatDimensionData> dimensions, int?[] coordinates) =>
        dimensions.Aggregate(0, (index, dimension) => index * dimension.Size + coordinates[dimension.DataPosition].Value);

    protected void SetDataMatrixValue(ExportObservationValue value)
    {
        _dataMatrix[value.Row, value.Column] = value;
        _hiddenRowsIndexes.Remove(value.Row);
        _hiddenColumnsIndexes.Remove(value.Column);
    }

    protected bool DataMatrixIsEmpty(int numberOfRows) => _hiddenRowsIndexes.Count >= numberOfRows;

    /// <summary>
    /// Whether the rows or the columns that hold data pass the sheet's limits.
    /// </summary>
    protected (bool LimitExceeded, bool Rows, bool Columns) DataMatrixExceedsLimits(int numberOfRows)
    {
        bool rows = numberOfRows - _hiddenRowsIndexes.Count > _exportConfig.MaxRowsPerSheet;
        bool columns = _exportDimensionData.NumberOfColumnElements - _hiddenColumnsIndexes.Count > _exportConfig.MaxColsPerSheet;
        return (rows || columns, rows, columns);
    }

    protected static string ToUpperCaseFirstLetter(string text) =>
        string.IsNullOrEmpty(text) ? text : char.ToUpperInvariant(text[0]) + text[1..];

    /// <summary>
    /// A category of a dimension in the dimension's label format.
    /// </summary>
    protected string GetDimensionValueLabel(string dimension, string code, string label) =>
        GetFormattedValue(code, label, _parameters.CustomLabelFormat.GetValueOrDefault(dimension) ?? _parameters.LabelFormat);

    /// <summary>
    /// NAME: the label (the code when it has none), ID: the code, BOTH: "[code] label".
    /// </summary>
    protected static string GetFormattedValue(string code, string label, string labelFormat) => labelFormat switch
    {
        "LABEL_FORMAT_SELECTOR_FORMAT_ID" => code,
        "LABEL_FORMAT_SELECTOR_FORMAT_BOTH" => $"[{code}] {label}",
        _ => label ?? code
    };

    /// <summary>
    /// An attribute and its value, e.g. "Status: Estimated" in the NAME format.
    /// </summary>
    protected static string GetFormattedValue(string id, string name, string valueId, string valueName, string labelFormat) =>
        $"{GetFormattedValue(id, name, labelFormat)}: {GetFormattedValue(valueId, valueName, labelFormat)}";
}
