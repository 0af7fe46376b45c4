using System.Collections.Generic;
using System.Linq;
using DataBrowserAPI.JsonStat.Model;
using DataBrowserAPI.JsonStat.Model.JsonStat;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// Writes cells, comments and merges on the current sheet of a workbook, and builds the filters of a sheet.
/// </summary>
public class ExcelComponents
{
    public XSSFWorkbook _workbook;
    public ISheet _currentWorkSheet;
    public CellStyles _cellStyles;
    public int _sheetWrittenRows;
    public int _lasWrittenColumn;
    public int _sheetNameLength = 31;
    private readonly string _emptyCellPlaceHolder;

    public ExcelComponents(string emptyCellPlaceHolder)
    {
        _emptyCellPlaceHolder = emptyCellPlaceHolder;
    }

    public void CreateStyles(int decimalNumber)
    {
        _cellStyles = new CellStyles
        {
            TitleCellStyle = CreateStyle(true, true, IndexedColors.Grey25Percent),
            HeaderCellStyle = CreateStyle(true, true, IndexedColors.Grey25Percent),
            SectionCellStyle = CreateStyle(true, true, IndexedColors.LightCornflowerBlue),
            DataCellStyle = CreateStyle(false, true),
            EmptyDataCellStyle = CreateStyle(false, true),
            AttributeFilterTitleCellStyle = CreateStyle(true, false),
            AttributeFilterCellStyle = CreateStyle(false, false),
            LimitCellStyle = CreateStyle(true, false, fontColor: IndexedColors.Red),
            HyperLinkStyle = CreateStyle(true, false, fontColor: IndexedColors.Blue)
        };
        _cellStyles.DataCellStyle.DataFormat = _workbook.CreateDataFormat().GetFormat(ExporterBase.GetExcelFormatString(decimalNumber));
        _cellStyles.HyperLinkStyle.GetFont(_workbook).Underline = FontUnderlineType.Single;
    }

    private ICellStyle CreateStyle(bool bold, bool borders, IndexedColors fill = null, IndexedColors fontColor = null)
    {
        ICellStyle style = _workbook.CreateCellStyle();
        IFont font = _workbook.CreateFont();
        font.IsBold = bold;
        font.Color = (fontColor ?? IndexedColors.Black).Index;
        style.SetFont(font);
        style.VerticalAlignment = VerticalAlignment.Top;
        if (borders)
            style.BorderTop = style.BorderBottom = style.BorderLeft = style.BorderRight = BorderStyle.Thin;
        if (fill != null)
        {
            style.FillForegroundColor = fill.Index;
            style.FillPattern = FillPattern.SolidForeground;
        }
        return style;
    }

    /// <summary>
    /// Writes a text cell; non-empty comments become the cell's comment.
    /// </summary>
    public ICell WriteCellValue(int row, int col, string text, ICellStyle cellStyles, string comments = null)
    {
        IRow sheetRow = _currentWorkSheet.GetRow(row) ?? _currentWorkSheet.CreateRow(row);
        ICell cell = sheetRow.GetCell(col) ?? sheetRow.CreateCell(col);
        cell.SetCellValue(text);
        cell.CellStyle = cellStyles;
        if (!string.IsNullOrEmpty(comments))
        {
            IComment comment = _currentWorkSheet.CreateDrawingPatriarch()
                .CreateCellComment(new XSSFClientAnchor(0, 0, 0, 0, col, row, col + 3, row + 3));
            comment.String = new XSSFRichTextString(comments);
            cell.CellComment = comment;
        }
        return cell;
    }

    /// <summary>
    /// A number as a number in the data format, any other value as text, a null one as the placeholder;
    /// the observation's attributes go in its comment.
    /// </summary>
    public void WriteObservationValue(int row, int col, ExportObservationValue exportValue)
    {
        ObservationValue value = exportValue.Value;
        bool isNumber = value.Double.HasValue && !double.IsNaN(value.Double.Value);
        string text = value.IsNull || string.IsNullOrEmpty(value.String) ? _emptyCellPlaceHolder : value.String;
        ICell cell = WriteCellValue(row, col, isNumber ? null : text, _cellStyles.DataCellStyle, exportValue.AttributeValue);
        if (isNumber)
            cell.SetCellValue(value.Double.Value);
    }

    public void WriteEmptyValue(int row, int col, ICellStyle cellStyles) =>
        WriteCellValue(row, col, _emptyCellPlaceHolder, cellStyles);

    /// <summary>
    /// Merges the range; a single cell or an empty range is left as it is.
    /// </summary>
    public void MergeCells(int firstRow, int firstCol, int lastRow, int lastCol)
    {
        if (lastRow >= firstRow && lastCol >= firstCol && (lastRow > firstRow || lastCol > firstCol))
            _currentWorkSheet.AddMergedRegion(new CellRangeAddress(firstRow, lastRow, firstCol, lastCol));
    }

    /// <summary>
    /// Fills, for the sheet's filter combination, the kept category position by dimension position and
    /// the code by dimension id.
    /// </summary>
    public void CreateSheetFilter(List<FilterValue> filterValues, Dictionary<int, HashSet<int>> filters,
        Dictionary<string, string> filtersValue, List<JsonStatDimensionData> filterDimensionsData,
        Dictionary<string, JsonStatDimension> dimensions)
    {
        foreach (FilterValue filterValue in filterValues)
        {
            int dataPosition = filterDimensionsData.First(d => d.Id == filterValue.Dimension).DataPosition;
            filters[dataPosition] = [dimensions[filterValue.Dimension].Category.Index[filterValue.Code]];
            filtersValue[filterValue.Dimension] = filterValue.Code;
        }
    }

    /// <summary>
    /// The category labels of the combination, joined by " - ", made safe and cut to the sheet name length.
    /// </summary>
    public string BuildSheetName(List<FilterValue> filterValues)
    {
        string name = WorkbookUtil.CreateSafeSheetName(string.Join(" - ", filterValues.Select(f => f.Label)), ' ');
        return name.Length > _sheetNameLength ? name[.._sheetNameLength] : name;
    }

    /// <summary>
    /// Dimension id to the codes of every combination, comma separated.
    /// </summary>
    public Dictionary<string, string> BuildSheetFilter(List<List<FilterValue>> filterValues) =>
        filterValues.Where(combination => combination != null).SelectMany(combination => combination)
            .GroupBy(f => f.Dimension)
            .ToDictionary(g => g.Key, g => string.Join(",", g.Select(f => f.Code).Distinct()));
}
