/*
 * Writes a JSON-stat dataset to an .xlsx workbook with NPOI, one worksheet per combination of
 * filter values, and returns the path of the written file. Export first builds the section/row and
 * column header grids, the filter combinations and the maps of single-dimension series attributes.
 * Those structures are then reused by PopulateWorkSheet for every sheet. Each sheet fills the
 * shared data matrix for its filter combination and is skipped if the matrix is empty. Otherwise
 * it writes, top to bottom: title, optional limit message, filter lines, column headers, row
 * labels, one block per section with its data, then dataset and series attributes. Per-sheet
 * progress lives in _excelComponents (rows written, last header column), and single-dimension
 * attributes are shown as cell comments rather than in the attributes block.
 */
using DatabrowserAPI.Export.Interfaces;
using DataBrowser.INF.Export.Interfaces;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataBrowserAPI.JsonStat.Model.JsonStat;
using DataBrowserAPI.JsonStat.Model.JsonStat.Extensions;
using Attribute = DataBrowserAPI.JsonStat.Model.JsonStat.Extensions.Attribute;
using ObservationValue = DataBrowserAPI.JsonStat.Model.ObservationValue;

namespace DataBrowser.INF.Export;

/// <summary>
/// The dataset, layout, parameters, data matrix, hidden indexes and attribute maps used below are
/// inherited fields of CsvExcelExporter; this class only adds the Excel layout on top of them.
/// </summary>
public class ExcelExporter : CsvExcelExporter, IExporter
{
    private readonly ILogger<ExcelExporter> _logger;
    /// <summary>
    /// Created anew on every Export call; it holds the workbook, the current sheet, the styles and
    /// the per-sheet counters _sheetWrittenRows and _lasWrittenColumn that several write methods
    /// read and update.
    /// </summary>
    private ExcelComponents _excelComponents;
    /// <summary>
    /// Header grid for the layout's column dimensions, built once per export and read again for
    /// every sheet.
    /// </summary>
    protected HeaderData _columnsHeaderData;
    /// <summary>
    /// Header grid for section dimensions followed by row dimensions; its rows are indexed like the
    /// data matrix rows, so one grid row describes one matrix row.
    /// </summary>
    protected HeaderData _sectionRowHeaderData;
    /// <summary>
    /// True when dataset-level attributes exist or at least one series attribute spans more than
    /// one dimension; it selects the title style and whether the attributes block is written under
    /// the data.
    /// </summary>
    private bool _hasAttributes;

    /// <summary>
    /// The getters return null before Export has run, but the setters dereference _excelComponents
    /// and throw a NullReferenceException if it has not been created yet.
    /// </summary>
    public XSSFWorkbook WorkBook
    {
        get => _excelComponents?._workbook;
        set => _excelComponents._workbook = value;
    }

    public ISheet CurrentWorkSheet
    {
        get => _excelComponents?._currentWorkSheet;
        set => _excelComponents._currentWorkSheet = value;
    }

    public CellStyles ExcelCellStyles
    {
        get => _excelComponents?._cellStyles;
        set => _excelComponents._cellStyles = value;
    }

    public ExcelExporter(
        ILoggerFactory loggerFactory
    )
    {
        // The logger is only used for debug messages about section header filling and merging.
        _logger = loggerFactory.CreateLogger<ExcelExporter>();
    }

    /// <summary>
    /// Call order matters here: InitExporter sets the inherited state every later step reads, and
    /// _excelComponents must exist before WorkBook is assigned because the property setter writes
    /// into it.
    /// </summary>
    public string Export(string json, ExportParameters parameters, ExportLayout layout, VariationParameters variationParameters, ExportConfig exportConfig)
    {
        var filePath = InitExporter(json, parameters, layout, variationParameters, exportConfig, ExporterType.Excel);
        // A fresh ExcelComponents per call, so counters and styles from a previous export are
        // never carried over.
        _excelComponents = new ExcelComponents(parameters.EmptyCellPlaceHolder);

        WorkBook = new XSSFWorkbook();

        _excelComponents.CreateStyles(parameters.DecimalNumber);

        // Both header grids depend only on the layout and dataset, so they are built once here
        // instead of per sheet.
        CreateSectionRowHeader();
        _columnsHeaderData = PopulateHeader(_layout.Cols);

        // Filter combinations and the single-dimension attribute maps must be ready before any
        // sheet is populated, since PopulateWorkSheet, WriteFilters and the header writers read
        // them.
        BuildFilterValues();
        BuildSingleSeriesAttributesValues();

        // FileMode.Create truncates an existing file; the using declaration disposes the stream
        // when the method returns, after the workbook has been written into it.
        using var fileData = new FileStream(filePath, FileMode.Create, FileAccess.Write);
        var filterSheets = 0;
        // Each entry is one filter combination and becomes at most one sheet; a null entry
        // produces a sheet named after the dataset label.
        foreach (var filterDimension in _filterValues)
        {
            // Create Sheet with name based on filters and label
            var writedSheet = PopulateWorkSheet(filterDimension);
            // Only sheets actually created count toward the limit, so combinations with no data do
            // not use up MaxExcelSheets; with a limit of 3, the loop stops after the third
            // non-empty sheet.
            if (writedSheet)
            {
                filterSheets++;
            }
            // Checked after each combination, so with a limit of zero or less the loop still
            // processes the first combination before breaking.
            if (filterSheets >= _exportConfig.MaxExcelSheets)
            {
                break;
            }
        }

        // Write the Data into the Excel Sheet
        WorkBook.Write(fileData);

        // The same path produced by InitExporter, now holding the written workbook.
        return filePath;
    }

    /// <summary>
    /// DefaultColumnWidth is in character units; every column of the new sheet starts 25 characters
    /// wide.
    /// </summary>
    private ISheet CreateWorkSheet(string nameWorksheet)
    {
        // Create Sheet
        var workSheet = WorkBook.CreateSheet(nameWorksheet);
        workSheet.DefaultColumnWidth = 25;

        return workSheet;
    }

    /// <summary>
    /// Returns false without creating a sheet when the filtered matrix is empty, which keeps the
    /// caller's sheet count correct. Layout on the sheet: row 0 title, an optional limit message
    /// row, filter lines, column headers, the row-label row, then section blocks and finally
    /// attributes.
    /// </summary>
    private bool PopulateWorkSheet(List<FilterValue> filterValues)
    {
        // Per-sheet state is reset here because one exporter instance builds every sheet of the
        // workbook.
        InitHiddenIndexes();
        // _lasWrittenColumn is used as a sentinel: 0 means no column header has been written yet,
        // and the fill and merge methods fall back to the row-dimension count in that case.
        _excelComponents._sheetWrittenRows = 0;
        _excelComponents._lasWrittenColumn = 0;

        // filters is handed to FillDataMatrix to restrict observations; filtersValue maps a
        // dimension id to comma-separated category codes, the form WriteFilters later splits.
        Dictionary<int, HashSet<int>> filters = new Dictionary<int, HashSet<int>>();
        Dictionary<string, string> filtersValue = new Dictionary<string, string>();
        if (filterValues != null)
        {
            // For a null combination both maps stay empty.
            _excelComponents.CreateSheetFilter(filterValues, filters, filtersValue, _exportDimensionData.FilterDimensionsData, _jsonStatDataset.Dimension);
        }

        FillDataMatrix(filters);

        // The emptiness check happens before CreateWorkSheet, so no sheet is added to the workbook
        // for a combination without data.
        if (DataMatrixIsEmpty(_exportDimensionData.NumberOfSectionAndRowElements))
        {
            return false;
        }

        // Get Label for sheet
        var label = WorkbookUtil.CreateSafeSheetName(_jsonStatDataset.Label, ' ');
        if (label.Length > _excelComponents._sheetNameLength)
        {
            label = label.Substring(0, _excelComponents._sheetNameLength);
        }

        // Filtered sheets are named from their filter values; the dataset label is used only for
        // the null combination.
        var sheetName = filterValues == null ? label : _excelComponents.BuildSheetName(filterValues);
        // An empty or whitespace name is replaced by a single space, so the sheet is never created
        // with an empty name.
        if (string.IsNullOrWhiteSpace(sheetName))
        {
            sheetName = " ";
        }

        CurrentWorkSheet = CreateWorkSheet(sheetName);

        // Put title
        var cellStyle = _hasAttributes
            ? ExcelCellStyles.HyperLinkStyle
            : ExcelCellStyles.AttributeFilterTitleCellStyle;
        // The title cell is kept so the attribute writers can attach an internal hyperlink from it
        // to the attributes block; it gets the hyperlink style only when that block will be
        // written.
        ICell jsonStatLabelCell = _excelComponents.WriteCellValue(0, 0, _jsonStatDataset.Label, cellStyle);

        // Row 0 holds the title, so filter lines start at row 1, or at row 2 when the limit
        // message takes row 1.
        var currentFilterRows = 1;
        // The message reads ExcelLimitMessage, a space, then the row and/or column messages joined
        // by a comma, depending on which limits the matrix exceeds.
        var limitsExceeded = DataMatrixExceedsLimits(_exportDimensionData.NumberOfSectionAndRowElements);
        if (limitsExceeded.LimitExceeded)
        {
            var exceededLimits = new List<string>();
            if (limitsExceeded.Rows)
            {
                exceededLimits.Add(_parameters.ExcelRowsLimitMessage);
            }
            if (limitsExceeded.Columns)
            {
                exceededLimits.Add(_parameters.ExcelColumnsLimitMessage);
            }
            string hasExceededLimits = _parameters.ExcelLimitMessage + " " + string.Join(",", exceededLimits);

            _excelComponents.WriteCellValue(currentFilterRows++, 0, hasExceededLimits, ExcelCellStyles.LimitCellStyle);
        }

        // Put filters
        WriteFilters(filtersValue, currentFilterRows, 0);

        // First row of the column headers: with no limit message and two layout filters, 1 + 2 + 1
        // = 4, leaving one empty row after the filter lines.
        var filterRows = currentFilterRows + (_layout.Filters.Any() ? _layout.Filters.Count + 1 : 0);

        // Put Dimension Column and dimension Row Header
        WriteColumnDimensionsHeaders(filterRows);

        // Put Values
        // Write dimension Row labels on blank cells
        if (_exportDimensionData.NumberOfRowDimensions > 0)
        {
            // The row-dimension labels go on the row just below the column header rows, and
            // FillRowsHeaderValues then fills the rest of that same row.
            WriteRowDimensionsLabels(filterRows);

            FillRowsHeaderValues(filterRows);
        }

        // Data blocks start after the header rows reported by RowsForHeader.
        var firstExcelRow = filterRows + _exportDimensionData.RowsForHeader;
        // Each section occupies NumberOfRowElements consecutive matrix rows; with 3 row elements,
        // section i = 2 covers matrix rows 6 to 8.
        for (int i = 0; i < _exportDimensionData.NumberOfSectionElements; i++)
        {
            // The row limit is checked per section here and again per row inside the block writer,
            // so output stops exactly at MaxRowsPerSheet data rows.
            if (_excelComponents._sheetWrittenRows >= _exportConfig.MaxRowsPerSheet)
            {
                break;
            }
            var firstSectionRow = i * _exportDimensionData.NumberOfRowElements;
            var lastSectionRow = ((i + 1) * _exportDimensionData.NumberOfRowElements) - 1;
            var excelRow = firstExcelRow;

            var rowsWritten = WriteRowDimensionsHeadersAndData(excelRow, firstSectionRow, lastSectionRow);
            // The next block starts right after the rows this one used, its section header row
            // included.
            firstExcelRow = firstExcelRow + rowsWritten;
        }

        if (_hasAttributes)
        {
            // Attributes are written below the last data row, after the section loop has ended.
            WriteAttributes(firstExcelRow, jsonStatLabelCell);
        }

        return true;
    }

    /// <summary>
    /// Writes empty header-styled cells on the row-label row, from the first column after the row
    /// labels to the last column header, and merges them into one band. With 2 row dimensions and
    /// _lasWrittenColumn 7, cells 2 to 7 are written and merged. With no column headers yet it uses
    /// RowDimensionsData.Count, which can give a single cell that is written but not merged.
    /// </summary>
    private void FillRowsHeaderValues(int filterRows)
    {
        if (_exportDimensionData.NumberOfRowDimensions > 0)
        {
            // Fill row header block
            var excelRow = filterRows + _exportDimensionData.NumberOfColumnDimensions;
            var firstColumnToFill = _exportDimensionData.NumberOfRowDimensions;
            var lastColumnToFill = _excelComponents._lasWrittenColumn == 0
                ? (_exportDimensionData.RowDimensionsData.Count)
                : _excelComponents._lasWrittenColumn;
            if (firstColumnToFill <= lastColumnToFill)
            {
                for (int i = firstColumnToFill; i <= lastColumnToFill; i++)
                {
                    _excelComponents.WriteCellValue(excelRow, i, "", ExcelCellStyles.HeaderCellStyle);
                }
                if (firstColumnToFill < lastColumnToFill)
                {
                    _excelComponents.MergeCells(excelRow, firstColumnToFill, excelRow, lastColumnToFill);
                }
            }
        }
    }

    /// <summary>
    /// Only the first attributes entry of the dataset extension is used. Dataset attributes are
    /// written first, and the series attributes start on the row after them.
    /// </summary>
    private void WriteAttributes(int excelRow, ICell jsonStatLabelCell)
    {
        if (_jsonStatDataset.Extension.Attributes == null || !_jsonStatDataset.Extension.Attributes.Any())
        {
            return;
        }

        DatasetAttributes attribute = _jsonStatDataset.Extension.Attributes.Values.FirstOrDefault();
        List<int?> attrDatasetIndexes = attribute.Index.GetDatasetAttributeIndex();
        List<SeriesIndexEntry> attrSeriesIndexes = attribute.Index.GetSeriesAttributeIndex();

        var written = WriteDatasetAttributes(excelRow, 0, attrDatasetIndexes, jsonStatLabelCell);
        var serieAttributesExcelRow = excelRow + written;
        // When dataset attributes were written, the title cell already links to them, so null is
        // passed to keep that hyperlink; otherwise the title links to the series attributes label.
        ICell datasetAttLink = written == 0 ? jsonStatLabelCell : null;

        WriteSerieAttributes(serieAttributesExcelRow, 0, attrSeriesIndexes, datasetAttLink);

    }

    /// <summary>
    /// Maps a dimension's position in the dataset's ordered id list to its id.
    /// </summary>
    private string GetDimensionId(int index) => _jsonStatDataset.Id[index];

    /// <summary>
    /// For series attribute entries with exactly one non-null coordinate, stores their attribute
    /// text under the key "dimensionId|categoryPosition" in _seriesSingleDimensionAttributes. The
    /// call with singleDimension true also fills _seriesSingleAttributes through
    /// GetSingleDimensionAttributesValues. Both maps are later shown as cell comments on headers
    /// and filters.
    /// </summary>
    private void BuildSingleSeriesAttributesValues()
    {
        _hasAttributes = false;
        bool hasSerieAttr = false;
        if (_jsonStatDataset.Extension.Attributes != null && _jsonStatDataset.Extension.Attributes.Any())
        {
            DatasetAttributes attribute = _jsonStatDataset.Extension.Attributes.Values.FirstOrDefault();
            List<int?> attrDatasetIndexes = attribute.Index.GetDatasetAttributeIndex();
            var hasDatasetIndexes = attrDatasetIndexes != null && attrDatasetIndexes.Any();
            List<SeriesIndexEntry> attrSeriesIndexes = attribute.Index.GetSeriesAttributeIndex();
            hasSerieAttr = attrSeriesIndexes != null && attrSeriesIndexes.Any();
            if (hasSerieAttr)
            {
                List<Attribute> attributes = attribute.Series;
                List<SeriesIndexEntry> singleDimensionAttributtesSeries = attrSeriesIndexes
                    .Where(s => IsSingleDimensionEntry(s.Coordinates))
                    .ToList();
                foreach (SeriesIndexEntry single in singleDimensionAttributtesSeries)
                {
                    var attrValue = GetSeriesAttributesValues(single, attributes, true);
                    // Because exactly one coordinate is non-null, the first index holding that
                    // value is the dimension's index; [null, 4, null] gives position 4 and index
                    // 1.
                    var firstCategoryPosition = single.Coordinates.FirstOrDefault(p => p.HasValue).Value;
                    var firstDimensionIndex = Array.IndexOf(single.Coordinates, firstCategoryPosition);
                    var dimensionId = GetDimensionId(firstDimensionIndex);
                    if (_jsonStatDataset.Id.Contains(dimensionId))
                    {
                        // Same key format as WriteFilters builds from Category.Index and as header
                        // values carry in HeaderIndex, so all three lookups meet here.
                        var key = $"{dimensionId}|{firstCategoryPosition}";
                        // Dictionary.Add throws if two single-dimension entries share the same
                        // dimension and category position.
                        _seriesSingleDimensionAttributes.Add(key, attrValue);
                    }
                }
                // Single-dimension entries are shown as comments, so series attributes count only
                // if some entry spans several dimensions: 3 single out of 5 entries leaves
                // hasSerieAttr true, 5 out of 5 makes it false.
                var foundSingleDimensions = singleDimensionAttributtesSeries.Count;
                hasSerieAttr = foundSingleDimensions < attrSeriesIndexes.Count;
            }

            _hasAttributes = hasSerieAttr || hasDatasetIndexes;
        }
    }

    /// <summary>
    /// Comment text for a header cell. Composite headers join, with newlines, every attribute label
    /// stored in _seriesSingleAttributes for the dimensions they cover, which can give an empty
    /// string. Plain headers look up their "dimension|position" key and return null when no
    /// attribute exists.
    /// </summary>
    private string GetSingleSeriesAttributesValue(HeaderValue headerValue)
    {
        string attrValue = null;
        if (headerValue.HasDimensions)
        {
            List<string> values = new List<string>();
            for (int i = 0; i < headerValue.Dimensions.Count; i++)
            {
                var dim = headerValue.Dimensions[i];
                if (_seriesSingleAttributes.ContainsKey(dim))
                {
                    var dimensionAttributterLabels = _seriesSingleAttributes[dim];
                    values.AddRange(dimensionAttributterLabels);
                }
            }

            attrValue = string.Join("\n", values);
        }
        else
        {
            if (_seriesSingleDimensionAttributes.TryGetValue(headerValue.HeaderIndex, out string value))
            {
                attrValue = value;
            }
        }

        return attrValue;
    }

    /// <summary>
    /// Writes the series attributes title once, just before the first multi-dimension entry, and
    /// optionally links labelCell to it; each such entry then gets its own row below the title.
    /// Single-dimension entries are skipped because they appear as comments. With two
    /// multi-dimension entries, the title goes at firstRow, the values at firstRow + 1 and + 2, and
    /// 3 is returned.
    /// </summary>
    private int WriteSerieAttributes(int firstRow, int firstCol, List<SeriesIndexEntry> attrSeriesIndexes,
        ICell labelCell)
    {
        int rows = 0;

        if (_jsonStatDataset.Extension.Attributes == null || !_jsonStatDataset.Extension.Attributes.Any())
        {
            return rows;
        }
        DatasetAttributes attribute = _jsonStatDataset.Extension.Attributes.Values.FirstOrDefault();
        if (attrSeriesIndexes != null && attrSeriesIndexes.Any())
        {
            var firstSerie = false;
            List<Attribute> attributes = attribute.Series;
            for (int i = 0; i < attrSeriesIndexes.Count; i++)
            {
                SeriesIndexEntry serieIndex = attrSeriesIndexes[i];
                if (IsSingleDimensionEntry(serieIndex.Coordinates))
                {
                    continue;
                }

                if (!firstSerie)
                {
                    ICell labelSeriesCell = _excelComponents.WriteCellValue(firstRow + rows, firstCol,
                        _parameters.SeriesAttributesLabel,
                        ExcelCellStyles.AttributeFilterTitleCellStyle);
                    firstSerie = true;
                    if (labelCell != null)
                    {
                        var hyperlink = new XSSFHyperlink(HyperlinkType.Document)
                        {
                            Address = labelSeriesCell.Address.FormatAsString()
                        };
                        labelCell.Hyperlink = hyperlink;
                    }
                }
                rows++;
                string value = GetSeriesAttributesValues(serieIndex, attributes, false);

                _excelComponents.WriteCellValue(firstRow + rows, firstCol, value,
                    ExcelCellStyles.AttributeFilterCellStyle);
            }
            // A trailing row is counted whenever entries exist, even if all of them were
            // single-dimension and nothing was written.
            rows++;
        }

        return rows;
    }

    /// <summary>
    /// Leaves one blank row, writes the dataset attributes title, then one row per used attribute
    /// and counts one trailing row. For indexes [0, null, 2], the title goes at firstRow + 1, the
    /// values at + 2 and + 3, and 4 is returned, so the series block starts after a blank row.
    /// </summary>
    private int WriteDatasetAttributes(int firstRow, int firstCol, List<int?> attrDatasetIndexes,
        ICell jsonStatLabelCell)
    {
        int rows = 0;

        if (_jsonStatDataset.Extension.Attributes == null || !_jsonStatDataset.Extension.Attributes.Any())
        {
            return rows;
        }
        DatasetAttributes attribute = _jsonStatDataset.Extension.Attributes.Values.FirstOrDefault();

        // ObsAttributes
        if (attrDatasetIndexes != null && attrDatasetIndexes.Any())
        {
            rows++;

            ICell labelDatasetCell = _excelComponents.WriteCellValue(firstRow + rows, firstCol,
                _parameters.DatasetAttributesLabel,
                ExcelCellStyles.AttributeFilterTitleCellStyle);
            var hyperlink = new XSSFHyperlink(HyperlinkType.Document)
            {
                Address = labelDatasetCell.Address.FormatAsString()
            };
            // The title cell passed in must not be null here, since it always receives the
            // hyperlink to this block.
            jsonStatLabelCell.Hyperlink = hyperlink;

            // Data

            for (int i = 0; i < attrDatasetIndexes.Count; i++)
            {
                // Position i matches attribute.DataSet[i], and the stored number is the chosen
                // value's position in that attribute's Values list; null marks an attribute with
                // no value.
                int? valId = attrDatasetIndexes[i];
                if (valId == null)
                {
                    // This attribute is not used
                    continue;
                }
                rows++;
                Attribute dimAttribute = attribute.DataSet[i];
                string attrValue = GetDimensionValueLabelFromExtensionDataset(dimAttribute, (int)valId);

                _excelComponents.WriteCellValue(firstRow + rows, firstCol, attrValue,
                    ExcelCellStyles.AttributeFilterCellStyle);
            }

            rows++;
        }

        return rows;
    }

    /// <summary>
    /// Formats an attribute value with its capitalised attribute name; valId must be a valid
    /// position in attribute.Values.
    /// </summary>
    private string GetDimensionValueLabelFromExtensionDataset(Attribute attribute, int valId)
    {
        var attributeId = attribute.Id;
        var attributeName = ToUpperCaseFirstLetter(attribute.Name);
        AttributeItem attributeItem = attribute.Values[valId];
        return GetFormattedValue(attributeId, attributeName, attributeItem.Id, attributeItem.Name,
            _parameters.LabelFormat);
    }

    /// <summary>
    /// Counts non-null coordinates: [null, 3, null] is a single-dimension entry, [1, 3, null] is
    /// not.
    /// </summary>
    private bool IsSingleDimensionEntry(int?[] dimCoordinates)
    {
        return dimCoordinates.Count(x => x != null) == 1;
    }

    /// <summary>
    /// In single-dimension mode it returns only the text of attributes related to dimensions, and
    /// it records them in _seriesSingleAttributes. Otherwise it returns the dimension labels joined
    /// by ", ", then " -&gt; ", then the attribute labels joined by ", ".
    /// </summary>
    private string GetSeriesAttributesValues(SeriesIndexEntry seriesIndexEntry, List<Attribute> attributes,
                    bool singleDimension)
    {
        var seriesIndexEntryAttributes = seriesIndexEntry.Attributes;
        int?[] seriesIndexEntryCoordinates = seriesIndexEntry.Coordinates;

        var attributesValues = GetAttributesValues(attributes, seriesIndexEntryAttributes, singleDimension);

        if (singleDimension)
        {
            return GetSingleDimensionAttributesValues(attributesValues);
        }

        var dimensionLabels = GetDimensionsLabels(seriesIndexEntryCoordinates);

        // The empty-string key is always created by GetAttributesValues, and in multi-dimension
        // mode every label is stored under it, so this lookup cannot miss.
        var attributesValuesString = attributesValues[string.Empty];

        return $"{string.Join(", ", dimensionLabels)} -> {string.Join(", ", attributesValuesString)}";
    }

    /// <summary>
    /// Ignores the empty-string key, so in single-dimension mode attributes without a "dimensions"
    /// relationship do not appear. Each dimension's labels are appended to _seriesSingleAttributes,
    /// which accumulates across calls. The result joins each dimension's labels with newlines and
    /// the dimensions with newlines; a dimension with no labels adds an empty line.
    /// </summary>
    private string GetSingleDimensionAttributesValues(Dictionary<string, List<string>> attributesValues)
    {
        var listValues = new List<string>();
        foreach (var (dim, dimValues) in attributesValues.Where(kvp => !string.IsNullOrEmpty(kvp.Key)))
        {
            if (dimValues.Any())
            {
                if (!_seriesSingleAttributes.ContainsKey(dim))
                {
                    _seriesSingleAttributes.Add(dim, dimValues);
                }
                else
                {
                    _seriesSingleAttributes[dim].AddRange(dimValues);
                }
            }

            var values = string.Join("\n", dimValues);
            listValues.Add(values);
        }
        var result = string.Join("\n", listValues);
        return result;
    }

    /// <summary>
    /// Position p.Index in the entry's attribute list selects the Attribute definition, and the
    /// stored number selects its value. Null positions mean the attribute is not set for this
    /// series.
    /// </summary>
    private Dictionary<string, List<string>> GetAttributesValues(List<Attribute> attributes, List<int?> seriesIndexEntryAttributes, bool singleDimension)
    {
        var attrValues = new Dictionary<string, List<string>> { { string.Empty, new List<string>() } };

        foreach (var p in seriesIndexEntryAttributes
                            .Select((attr, i) => new { Attribute = attr, Index = i })
                            .Where(p => p.Attribute != null)
                            .OrderBy(p => p.Index)
                            .ToList())
        {
            var attribute = attributes[p.Index];
            string datasetAttributeId = attribute.Id;
            string datasetAttributeName = attribute.Name;
            AttributeItem valueItem = attribute.Values[(int)p.Attribute];


            var valueItemLabel = GetFormattedValue(datasetAttributeId, datasetAttributeName, valueItem.Id,
                valueItem.Name, _parameters.LabelFormat);

            // With a "dimensions" relationship in single-dimension mode, the label is filed under
            // each related dimension present in the dataset; in all other cases it goes under the
            // empty-string key.
            if (singleDimension && attribute.Relationship != null && attribute.Relationship.ContainsKey("dimensions"))
            {
                // The relationship value's text is expected to be a JSON array of strings;
                // anything else makes JsonConvert throw.
                string[] dims = JsonConvert.DeserializeObject<string[]>(attribute.Relationship["dimensions"].ToString());
                foreach (string dim in dims)
                {
                    // A relationship dimension that is not in the dataset is skipped.
                    if (!_jsonStatDataset.Dimension.ContainsKey(dim)) continue;
                    if (!attrValues.ContainsKey(dim))
                    {
                        attrValues.Add(dim, new List<string>());
                    }
                    attrValues[dim].Add(valueItemLabel);
                }
            }
            else
            {
                attrValues[string.Empty].Add(valueItemLabel);
            }
        }

        return attrValues;
    }

    /// <summary>
    /// For each non-null coordinate, the coordinate's index picks the dimension and its value is a
    /// category position, turned into a code with CodeByPosition and then into a label. A dimension
    /// with no label contributes an empty string, so there is still one entry per coordinate.
    /// </summary>
    private List<string> GetDimensionsLabels(int?[] seriesIndexEntryCoordinates)
    {
        var labels = new List<string>();

        foreach (var p in seriesIndexEntryCoordinates
            .Select((coord, i) => new { Coordinate = coord, Index = i })
            .Where(p => p.Coordinate.HasValue)
            .OrderBy(p => p.Index)
            .ToList())
        {
            string categoryLabel = string.Empty;
            string categoryCode = string.Empty;
            string dimensionLabel = string.Empty;

            var dimensionId = _jsonStatDataset.Id[p.Index];
            JsonStatDimension dimension = _jsonStatDataset.Dimension[dimensionId];

            dimensionLabel = dimension.Label;
            categoryCode = dimension.Category.CodeByPosition((long)p.Coordinate);
            categoryLabel = dimension.Category.Label[categoryCode];

            if (string.IsNullOrEmpty(dimensionLabel))
                labels.Add("");
            else
            {
                var formattedValuelabel = GetFormattedValue(categoryCode, categoryLabel, _parameters.LabelFormat);

                var dimensionValuesLabel = $"{dimensionLabel}: {formattedValuelabel}";
                labels.Add(dimensionValuesLabel);
            }
        }

        return labels;
    }

    /// <summary>
    /// Section dimensions come before row dimensions, so in each grid row the first columns hold
    /// section values and the last ColumnsForHeader columns hold row values; the section and row
    /// header writers read them that way.
    /// </summary>
    private void CreateSectionRowHeader()
    {
        List<string> sectionAndRows = new List<string>();
        sectionAndRows.AddRange(_layout.Sections);
        sectionAndRows.AddRange(_layout.Rows);

        _sectionRowHeaderData = PopulateHeader(sectionAndRows, true);
    }

    /// <summary>
    /// It writes a row block (Dimension R, Section S and data)
    /// </summary>
    /// <param name="rowToWriteHeaderAndData"></param>
    /// <param name="firstRowDataMatrix"></param>
    /// <param name="lastRowDataMatrix"></param>
    /// <returns>The number of rows written</returns>
    private int WriteRowDimensionsHeadersAndData(int rowToWriteHeaderAndData, int firstRowDataMatrix, int lastRowDataMatrix)
    {
        // A new dictionary per block keeps row-header merges from ever spanning two section
        // blocks.
        Dictionary<string, List<LayoutHeaderValue>> rowHeaderValues = new Dictionary<string, List<LayoutHeaderValue>>();

        int writtenRows = WriteRowDimensionsHeaderValuesAndData(firstRowDataMatrix, lastRowDataMatrix,
                                                    rowToWriteHeaderAndData, rowHeaderValues);

        // Merge Row Header Values
        MergeHeaderValues(rowHeaderValues);

        return writtenRows;
    }

    /// <summary>
    /// With section dimensions, the first Excel row of the block is kept for the section header and
    /// data starts one row lower. Hidden matrix rows use no Excel row. With 4 row elements, one
    /// hidden, and sections present, it writes 3 data rows plus the header row and returns 4.
    /// </summary>
    private int WriteRowDimensionsHeaderValuesAndData(int firstRowDataMatrix, int lastRowDataMatrix,
                    int rowToWriteHeaderAndData, Dictionary<string, List<LayoutHeaderValue>> rowHeaderValues)
    {
        var nextRowToWriteHeader = _exportDimensionData.NumberOfSectionDimensions > 0
                                    ? rowToWriteHeaderAndData + 1 : rowToWriteHeaderAndData;

        // Write row Dimensions Values and data
        var indexRowDataMatrix = firstRowDataMatrix;
        var hasDimensions = false;
        var writtenRows = 0;
        while (indexRowDataMatrix <= lastRowDataMatrix)
        {
            // Skip hidden rows
            if (_hiddenRowsIndexes.Contains(indexRowDataMatrix))
            {
                indexRowDataMatrix++;
                continue;
            }
            // _sheetWrittenRows counts only data rows across the whole sheet; section header rows
            // are not part of this limit.
            if (_excelComponents._sheetWrittenRows >= _exportConfig.MaxRowsPerSheet)
            {
                break;
            }
            hasDimensions = true;
            // Labels
            var dataStartColumn = 1;
            if (_exportDimensionData.NumberOfRowDimensions > 0)
            {
                // Write dimension values for each row
                dataStartColumn = WriteRowDimensionsHeaders(indexRowDataMatrix, nextRowToWriteHeader, rowHeaderValues);
            }
            // Write Values
            WriteData(indexRowDataMatrix, nextRowToWriteHeader, dataStartColumn);

            _excelComponents._sheetWrittenRows++;
            writtenRows++;
            nextRowToWriteHeader++;
            indexRowDataMatrix++;
        }

        // If every row was hidden or the limit was already reached, no section header is written
        // and 0 is returned, so the next block reuses these rows.
        if (hasDimensions && _exportDimensionData.NumberOfSectionDimensions > 0)
        {
            // The section header row is counted among the written rows
            writtenRows++;

            WriteSectionDimensionsHeaders(firstRowDataMatrix, rowToWriteHeaderAndData);
        }

        // Without row dimensions, an empty header-styled cell is placed in column 0 of the first
        // data row of the block.
        if (_exportDimensionData.NumberOfRowDimensions == 0)
        {
            // Write section attributes in the correct row.
            nextRowToWriteHeader = _exportDimensionData.NumberOfSectionDimensions > 0 ?
              rowToWriteHeaderAndData + 1 : rowToWriteHeaderAndData;
            _excelComponents.WriteCellValue(nextRowToWriteHeader, 0, "", ExcelCellStyles.HeaderCellStyle);
        }

        return writtenRows;
    }

    /// <summary>
    /// Writes one matrix row into an Excel row, skipping hidden columns without using an Excel
    /// column. When column headers exist, it stops at the last written header column, so data never
    /// extends past headers cut off by MaxColsPerSheet. Null matrix cells are written as styled
    /// empty cells.
    /// </summary>
    private void WriteData(int indexRowDataMatrix, int rowToWriteHeader, int lastColumnHeaders)
    {
        var indexColDataMatrix = 0;
        // first data col will be placed just after the column header
        var firstCol = _exportDimensionData.NumberOfRowDimensions == 0 ? lastColumnHeaders : lastColumnHeaders + 1;
        while (indexColDataMatrix <= _dataMatrix.GetUpperBound(1))
        {
            // stop writing when the next cell would be past the last written header column
            if (_excelComponents._lasWrittenColumn > 0 && firstCol > _excelComponents._lasWrittenColumn)
            {
                break;
            }
            if (_hiddenColumnsIndexes.Contains(indexColDataMatrix))
            {
                indexColDataMatrix++;
                continue;
            }
            var exportValue = _dataMatrix[indexRowDataMatrix, indexColDataMatrix];
            if (exportValue != null)
            {
                _excelComponents.WriteObservationValue(rowToWriteHeader, firstCol, exportValue);
            }
            else
            {
                _excelComponents.WriteEmptyValue(rowToWriteHeader, firstCol, ExcelCellStyles.EmptyDataCellStyle);
            }

            indexColDataMatrix++;
            firstCol++;
        }
    }

    /// <summary>
    /// Reads the last ColumnsForHeader columns of the header grid row, where the row dimensions
    /// are, and writes them left to right from column 0. With a 3-column grid and ColumnsForHeader
    /// 2, grid columns 1 and 2 go to Excel columns 0 and 1. It returns the largest column recorded
    /// so far in the block, which is ColumnsForHeader - 1.
    /// </summary>
    private int WriteRowDimensionsHeaders(int indexRowDataMatrix, int rowToWriteHeader, Dictionary<string, List<LayoutHeaderValue>> rowHeaderValues)
    {
        var columnHeaderDataColumns = _sectionRowHeaderData.HeaderValues.GetUpperBound(1) + 1;
        var currentCol = 0;
        string attrSingleLabelDim = "";
        for (var i = columnHeaderDataColumns - _exportDimensionData.ColumnsForHeader; i < columnHeaderDataColumns; i++)
        {
            HeaderValue headerValue = _sectionRowHeaderData.HeaderValues[indexRowDataMatrix, i];
            // Check if headers must be removed, only if the value is the only one for the dimension
            var serieAttrValue = GetSingleSeriesAttributesValue(headerValue);
            List<string> dimensionLabels = GetHeaderLabel(headerValue);
            // Values hidden by RemoveHiddenValuesFromHeader are left out of the label, and the
            // remaining values are joined with spaces.
            attrSingleLabelDim = string.Join(" ", dimensionLabels);

            // Write Excel 
            _excelComponents.WriteCellValue(rowToWriteHeader, currentCol, attrSingleLabelDim,
                ExcelCellStyles.HeaderCellStyle, serieAttrValue);

            // Each written cell is recorded per dimension so MergeHeaderValues can later merge
            // equal neighbouring labels vertically.
            AddHeaderValue(rowHeaderValues, rowToWriteHeader, currentCol, headerValue);

            currentCol++;
        }
        return rowHeaderValues.Max(h => h.Value.Max(l=> l.Column));
    }

    /// <summary>
    /// Writes one section title cell at column 0, made by joining the section dimension values with
    /// ", ", and adds single-dimension attributes as its comment. It then fills columns 1 to the
    /// last column with empty section cells and merges the whole band. With _lasWrittenColumn 9 the
    /// merge covers 0 to 9; with no column headers and 2 row dimensions it covers 0 to 2.
    /// </summary>
    private void WriteSectionDimensionsHeaders(int indexRowDataMatrix, int rowToWriteHeader)
    {
        var titleDim = new List<string>();
        var titleComments = new List<string>();
        GetSectionDimensionsTitleAndComment(indexRowDataMatrix, titleDim, titleComments);

        var title = string.Join(", ", titleDim);
        _excelComponents.WriteCellValue(rowToWriteHeader, 0, title, ExcelCellStyles.SectionCellStyle,
            string.Join(", ", titleComments));

        // fill in and merge
        int initialLastColumnToFill = _exportDimensionData.RowDimensionsData.Any() ? _exportDimensionData.RowDimensionsData.Count : 1;
        var lastColumnToFill = _excelComponents._lasWrittenColumn == 0 ? initialLastColumnToFill : _excelComponents._lasWrittenColumn;

        _logger.LogDebug($"Section Columns to fill : {lastColumnToFill}");

        for (int i = 1; i <= lastColumnToFill; i++)
        {
            _excelComponents.WriteCellValue(rowToWriteHeader, i, "", ExcelCellStyles.SectionCellStyle);
        }
        _logger.LogDebug($"Merge Section Columns 0 - {lastColumnToFill}");

        _excelComponents.MergeCells(rowToWriteHeader, 0, rowToWriteHeader, lastColumnToFill);
    }

    /// <summary>
    /// Reads the first NumberOfSectionDimensions columns of the given grid row, where the section
    /// dimensions sit; values are taken with ":" as separator. Only non-blank attribute comments
    /// are collected.
    /// </summary>
    private void GetSectionDimensionsTitleAndComment(int indexRowDataMatrix, List<string> titleDim, List<string> titleComments)
    {
        for (var w = 0; w < _exportDimensionData.NumberOfSectionDimensions; w++)
        {
            HeaderValue headerValue = _sectionRowHeaderData.HeaderValues[indexRowDataMatrix, w];
            string value = headerValue.GetValue(":");
            var serieAttrValue = GetSingleSeriesAttributesValue(headerValue);
            titleDim.Add(value);
            if (!string.IsNullOrWhiteSpace(serieAttrValue))
            {
                titleComments.Add(serieAttrValue);
            }
        }
    }

    /// <summary>
    /// It writes only the Column headers
    /// </summary>
    /// <param name="filterRows"></param>
    private void WriteColumnDimensionsHeaders(int filterRows)
    {
        WriteColumnDimensionsLabels(filterRows);

        Dictionary<string, List<LayoutHeaderValue>> layoutHeaderValues = WriteColumnDimensionsHeaderValues(filterRows);

        // Merge Column Header Values
        MergeHeaderValues(layoutHeaderValues, true);
    }

    /// <summary>
    /// Column positions start at ColumnsForHeader, because cellsWritten is already 1 for the first
    /// visible cell, and that is where WriteData starts its data. Hidden columns use no Excel
    /// column, and at most MaxColsPerSheet cells are written per header row. An empty grid returns
    /// early and leaves _lasWrittenColumn at 0.
    /// </summary>
    private Dictionary<string, List<LayoutHeaderValue>> WriteColumnDimensionsHeaderValues(int initRow)
    {
        var firstColum = _exportDimensionData.ColumnsForHeader - 1;
        Dictionary<string, List<LayoutHeaderValue>> columnHeaderValues = new Dictionary<string, List<LayoutHeaderValue>>();
        var columnHeaderDataRows = _columnsHeaderData.HeaderValues.GetUpperBound(0) + 1;

        if (columnHeaderDataRows == 0)
        {
            return columnHeaderValues;
        }

        var columnHeaderDataColumns = _columnsHeaderData.HeaderValues.GetUpperBound(1) + 1;

        if (columnHeaderDataColumns == 0)
        {
            return columnHeaderValues;
        }

        for (var i = 0; i < columnHeaderDataRows; i++)
        {
            // Excel Row
            var row = initRow + i;
            var cellsWritten = 0;
            for (var j = 0; j < columnHeaderDataColumns; j++)
            {
                // Skipp Cell in Hidden Indexes
                if (_hiddenColumnsIndexes.Contains(j))
                {
                    continue;
                }
                cellsWritten++;
                var headerValue = _columnsHeaderData.HeaderValues[i, j];

                // Excel Column
                var col = firstColum + cellsWritten;

                if (cellsWritten > _exportConfig.MaxColsPerSheet)
                {
                    break;
                }
                var headerLabels = GetHeaderLabel(headerValue);
                string title = string.Join(" ", headerLabels);
                var attrSingleLabelDim = GetSingleSeriesAttributesValue(headerValue);

                _excelComponents.WriteCellValue(row, col, title, cellStyles: ExcelCellStyles.HeaderCellStyle, comments: attrSingleLabelDim);

                AddHeaderValue(columnHeaderValues, row, col, headerValue);

                // Updated on every cell, so after the loop it holds the last column of the final
                // header row, which later caps data and sets section band widths.
                _excelComponents._lasWrittenColumn = col;
            }
        }

        return columnHeaderValues;
    }

    /// <summary>
    /// Groups cells by their header's dimension in write order; MergeHeaderValues depends on that
    /// order to find neighbouring cells.
    /// </summary>
    private static void AddHeaderValue(Dictionary<string, List<LayoutHeaderValue>> layoutHeaderValues, int currentRow, int currentColumn, HeaderValue headerValue)
    {
        LayoutHeaderValue currentHeaderValue = new LayoutHeaderValue()
        {
            Id = headerValue.Id,
            Column = currentColumn,
            Row = currentRow
        };
        var dimension = headerValue.Dimension;
        if (layoutHeaderValues.ContainsKey(dimension))
        {
            layoutHeaderValues[dimension].Add(currentHeaderValue);
        }
        else
        {
            layoutHeaderValues[dimension] = new List<LayoutHeaderValue> { currentHeaderValue };
        }
    }

    /// <summary>
    /// Merge cells in Columns and Rows
    /// Optimize the export to avoid useless excel columns and rows
    /// </summary>
    /// <param name="layoutHeaderValues"></param>
    /// <param name="isColumnHeader"></param>
    private void MergeHeaderValues(Dictionary<string, List<LayoutHeaderValue>> layoutHeaderValues, bool isColumnHeader = false)
    {
        var layoutHeader = isColumnHeader ? _layout.Cols : _layout.Rows;

        var layoutLength = layoutHeader.Count;
        for (var i = 0; i < layoutLength; i++)
        {
            var dimension = layoutHeader[i];
            // Get Column Values
            if (layoutHeaderValues.ContainsKey(dimension))
            {
                List<LayoutHeaderValue> list = layoutHeaderValues[dimension];
                LayoutHeaderValue firstListItem = list.First();
                var currcVal = firstListItem.Id;

                var firstRowToMerge = firstListItem.Row;

                var firstColToMerge = firstListItem.Column;

                var cellsToMerge = 0;

                // Prefix of the first cell; a run may only continue while later cells have this
                // same prefix.
                var currentPrevVal = CalculatePrevHeader(i, 0, layoutHeaderValues, isColumnHeader);

                for (var j = 1; j < list.Count; j++)
                {
                    var prev = CalculatePrevHeader(i, j, layoutHeaderValues, isColumnHeader);

                    LayoutHeaderValue headerElem = list[j];
                    var cval = headerElem.Id;

                    if (cval != currcVal)
                    {
                        //check pending merge
                        if (cellsToMerge > 0)
                        {
                            MergeHeaderCells(isColumnHeader, firstRowToMerge, firstColToMerge, cellsToMerge);

                            cellsToMerge = 0;
                        }
                        // A different Id closes any pending run and starts a new one at this cell,
                        // with its own prefix.
                        currcVal = cval;
                        firstRowToMerge = headerElem.Row;
                        firstColToMerge = headerElem.Column;
                        currentPrevVal = prev;
                    }
                    else if (prev != currentPrevVal)
                    {
                        //check pending merge
                        if (cellsToMerge > 0)
                        {
                            MergeHeaderCells(isColumnHeader, firstRowToMerge, firstColToMerge, cellsToMerge);

                            cellsToMerge = 0;
                        }

                        // Same Id but a different parent prefix also starts a new run, so one
                        // child value under two different parent values is never merged into one
                        // cell.
                        currcVal = cval;
                        firstRowToMerge = headerElem.Row;
                        firstColToMerge = headerElem.Column;
                        currentPrevVal = prev;

                    }
                    else
                    {
                        // candidate to merge
                        cellsToMerge = cellsToMerge + 1;
                    }
                }

                // check if merge pending
                if (cellsToMerge > 0)
                {
                    MergeHeaderCells(isColumnHeader, firstRowToMerge, firstColToMerge, cellsToMerge);
                }
            }
        }
    }

    /// <summary>
    /// Column headers merge to the right and row headers downward; cellsToMerge counts extra cells,
    /// so 2 spans three cells.
    /// </summary>
    private void MergeHeaderCells(bool isColumnHeader, int firstRow, int firstColumn, int cellsToMerge)
    {
        int lastRow, lastColumn;

        if (isColumnHeader)
        {
            lastRow = firstRow;
            lastColumn = firstColumn + cellsToMerge;
        }
        else
        {
            lastRow = firstRow + cellsToMerge;
            lastColumn = firstColumn;
        }

        _excelComponents.MergeCells(firstRow, firstColumn, lastRow, lastColumn);
    }

    /// <summary>
    /// Calculate previous header. 
    /// Used to avoid to merge two columns with the same value of a child dimension 
    /// but contains different values in several parent dimension 
    /// </summary>
    /// <param name="dimensionIndex"></param>
    /// <param name="currentIndex"></param>
    /// <param name="layoutHeaderValues"></param>
    /// <param name="isColumnHeader"></param>
    /// <returns></returns>
    private string CalculatePrevHeader(int dimensionIndex, int currentIndex,
                                     Dictionary<string, List<LayoutHeaderValue>> layoutHeaderValues, bool isColumnHeader)
    {
        var layoutHeader = isColumnHeader ? _layout.Cols : _layout.Rows;
        var dimensionsToCalc = new List<string>();
        if (dimensionIndex == 0)
        {
            return "";
        }
        else
        {
            for (var i = 0; i < dimensionIndex; i++)
            {
                var dimension = layoutHeader[i];
                if (layoutHeaderValues.ContainsKey(dimension))
                {
                    dimensionsToCalc.Add(layoutHeaderValues[dimension][currentIndex].Id);
                }
            }
        }

        return string.Join(';', dimensionsToCalc);
    }

    /// <summary>
    /// Composite headers are filtered by RemoveHiddenValuesFromHeader; a plain header always shows
    /// its Value.
    /// </summary>
    private List<string> GetHeaderLabel(HeaderValue header)
    {
        List<string> dimensionValueList = new List<string>();

        if (header.HasDimensions)
        {
            dimensionValueList = RemoveHiddenValuesFromHeader(header);
        }
        else
        {
            dimensionValueList.Add(header.Value);
        }

        return dimensionValueList;
    }

    /// <summary>
    /// A value whose upper-case form is in HiddenDimensionValueLabels is dropped unless the same
    /// value is recorded among that dimension's single attributes. The comparison uses
    /// ToUpperInvariant on the value only, so the hidden list matches only if it is stored in upper
    /// case; with "TOTAL" listed, a value "Total" is hidden.
    /// </summary>
    private List<string> RemoveHiddenValuesFromHeader(HeaderValue header)
    {
        List<string> dimensionValueList = new List<string>();
        for (int i = 0; i < header.Dimensions.Count; i++)
        {
            var dim = header.Dimensions[i];
            var dimValue = header.DimensionValues[i];
            if (_parameters.HiddenDimensionValueLabels.Contains(dimValue.ToUpperInvariant()))
            {
                // First search valus in Single Attributes
                if (_seriesSingleAttributes.ContainsKey(dim) && _seriesSingleAttributes[dim].Contains(dimValue))
                {
                    // Check if the attribute is dim + valueID
                    dimensionValueList.Add(dimValue);
                }
            }
            else
            {
                dimensionValueList.Add(dimValue);
            }
        }
        return dimensionValueList;
    }

    /// <summary>
    /// Writes one line per filtered dimension: the dimension label followed by the label of each
    /// selected category, each preceded by a space. When the sheet has no filter map, the lines are
    /// built from all combinations through BuildSheetFilter. Single-dimension attributes of the
    /// selected categories become the cell comment.
    /// </summary>
    private void WriteFilters(Dictionary<string, string> filtersValue, int firstRow, int firstCol)
    {
        Dictionary<string, string> filtersValuesToWrite = filtersValue;
        if (filtersValuesToWrite == null || !filtersValuesToWrite.Any())
        {
            filtersValuesToWrite = _excelComponents.BuildSheetFilter(_filterValues);
        }

        if (filtersValuesToWrite != null && filtersValuesToWrite.Any())
        {
            var filterRow = 0;
            foreach (var filterValue in filtersValuesToWrite)
            {
                var (dimension, dimensionValues) = filterValue;
                var filterTitle = string.Empty;
                StringBuilder dimValuesLabel = new();
                string attrFilterValue = "";

                // Each dimension key must exist in the dataset, and each category code must exist
                // in the category's Label and Index maps; a missing key stops the export with an
                // exception.
                JsonStatDimension jsonDimension = _jsonStatDataset.Dimension[dimension];
                filterTitle = jsonDimension.Label;

                var currentFilterValues = new List<string>();
                // Multi values
                var categoryCodes = dimensionValues.Split(',');
                foreach (var categoryCode in categoryCodes)
                {
                    string categoryLabel = jsonDimension.Category.Label[categoryCode];
                    dimValuesLabel.Append($" {GetDimensionValueLabel(dimension, categoryCode, categoryLabel)}");

                    var posIndex = jsonDimension.Category.Index[categoryCode];
                    // Same "dimension|position" key as BuildSingleSeriesAttributesValues, with the
                    // position taken from the category index.
                    var posKey = $"{dimension}|{posIndex}";
                    if (_seriesSingleDimensionAttributes.TryGetValue(posKey, out string attrValue))
                    {
                        currentFilterValues.Add(attrValue);
                    }
                }
                attrFilterValue = string.Join("\n", currentFilterValues);

                var filterLine = $"{filterTitle}:{dimValuesLabel}";
                _excelComponents.WriteCellValue(firstRow + filterRow, firstCol, filterLine, ExcelCellStyles.AttributeFilterCellStyle,
                    comments: attrFilterValue);
                filterRow++;
            }
        }
    }

    /// <summary>
    /// One row per column dimension: its label, or its id when the label is blank, goes in column
    /// 0, merged across the columns used by row labels. With 3 row dimensions each label spans
    /// columns 0 to 2.
    /// </summary>
    private void WriteColumnDimensionsLabels(int initRow)
    {
        if (_exportDimensionData.NumberOfColumnDimensions == 0)
        {
            return;
        }
        for (var i = 0; i < _exportDimensionData.NumberOfColumnDimensions; i++)
        {
            var jsonStatDimensionData = _exportDimensionData.ColumnDimensionsData[i];
            var id = jsonStatDimensionData.Id;
            var dimensionLabel = string.IsNullOrWhiteSpace(jsonStatDimensionData.Label) ? id : jsonStatDimensionData.Label;

            var row = initRow + i;
            // Fill row
            for (var j = 0; j < _exportDimensionData.NumberOfRowDimensions; j++)
            {
                // All label-area cells are styled first, and column 0 is written afterwards so the
                // label is not replaced by the empty fill.
                _excelComponents.WriteCellValue(row, j, "", ExcelCellStyles.TitleCellStyle);
            }
            _excelComponents.WriteCellValue(row, 0, dimensionLabel, ExcelCellStyles.TitleCellStyle);
            _excelComponents.MergeCells(row, 0, row, _exportDimensionData.NumberOfRowDimensions - 1);
        }
    }

    /// <summary>
    /// Writes each row dimension's label, or its id when blank, into columns 0 to n-1 of the row
    /// just below the column header rows.
    /// </summary>
    private void WriteRowDimensionsLabels(int initRow)
    {
        var row = _exportDimensionData.NumberOfColumnDimensions + initRow;
        // write labels in row 
        if (_exportDimensionData.NumberOfRowDimensions > 0)
        {
            for (var i = 0; i < _exportDimensionData.NumberOfRowDimensions; i++)
            {
                var jsonStatDimensionData = _exportDimensionData.RowDimensionsData[i];
                var id = jsonStatDimensionData.Id;
                var dimensionLabel = string.IsNullOrWhiteSpace(jsonStatDimensionData.Label) ? id : jsonStatDimensionData.Label;

                _excelComponents.WriteCellValue(row, i, dimensionLabel, ExcelCellStyles.TitleCellStyle);
            }
        }
    }

    /// <summary>
    /// The matrix has one row per section-and-row element and one column per column element, and it
    /// is rebuilt for every sheet. Only positions present in the dataset's values are visited; each
    /// is turned into coordinates, checked against the sheet filters, given its observation
    /// attribute text and placed by SetDataMatrixValue. Cells with no observation stay null and are
    /// written as empty cells.
    /// </summary>
    private void FillDataMatrix(Dictionary<int, HashSet<int>> filters)
    {
        _dataMatrix = new ExportObservationValue[_exportDimensionData.NumberOfSectionAndRowElements,
            _exportDimensionData.NumberOfColumnElements];

        DatasetAttributes attribute = null;
        if (_jsonStatDataset.Extension.Attributes != null && _jsonStatDataset.Extension.Attributes.Any())
        {
            attribute = _jsonStatDataset.Extension.Attributes.Values.FirstOrDefault();
        }

        foreach (KeyValuePair<long, ObservationValue> ele in _jsonStatDataset.Value)
        {
            (long position, ObservationValue value) = ele;
            var coordinates = _jsonStatDataset.PositionToCoordinates(position);

            if (AreValidCoordinates(filters, coordinates))
            {
                // Without attributes, attrObs is null and the attribute text becomes an empty
                // string.
                int?[] attrObs = attribute?.Index.GetObservationAttributeIndex(position);
                ExportObservationValue exportObservationValue = GetExportObservationValue(value, coordinates);

                var attrObsValue = CreateObservationAttributeIndexesValue(attrObs);
                if (attrObsValue != null)
                {
                    exportObservationValue.AttributeValue = attrObsValue;
                }
                SetDataMatrixValue(exportObservationValue);
            }
        }
    }

    /// <summary>
    /// Returns "" when the dataset has no attributes, there is no index for the observation, or the
    /// index length differs from the observation attribute list. Otherwise each non-null index
    /// selects a value of the attribute at the same position, and the formatted labels are joined
    /// with newlines. Example: [0, null, 1] for three attributes gives two lines, from attributes 0
    /// and 2.
    /// </summary>
    private string CreateObservationAttributeIndexesValue(int?[] attrObs)
    {
        if (_jsonStatDataset.Extension.Attributes == null || !_jsonStatDataset.Extension.Attributes.Any())
        {
            return "";
        }

        if (attrObs == null)
        {
            return "";
        }

        List<Attribute> attributes = _jsonStatDataset.Extension.Attributes.Values.FirstOrDefault().Observation;

        if (attrObs.Length != attributes.Count)
        {
            return "";
        }

        List<string> values = new List<string>();
        for (int index = 0; index < attrObs.Length; index++)
        {
            if (attrObs[index].HasValue)
            {
                var datasetAttributeId = attributes[index].Id;
                var datasetAttributeName = attributes[index].Name;
                datasetAttributeName = ToUpperCaseFirstLetter(datasetAttributeName);
                AttributeItem obsAttrItem = attributes[index].Values[(int)attrObs[index]];
                var attrObsValue = GetFormattedValue(datasetAttributeId, datasetAttributeName, obsAttrItem.Id, obsAttrItem.Name, _parameters.LabelFormat);

                values.Add(attrObsValue);
            }
        }

        return string.Join("\n", values);
    }
}
