using NPOI.SS.UserModel;

namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// The cell styles of an Excel export, created for its workbook.
/// </summary>
public class CellStyles
{
    public ICellStyle TitleCellStyle { get; set; }
    public ICellStyle HeaderCellStyle { get; set; }
    public ICellStyle SectionCellStyle { get; set; }
    public ICellStyle DataCellStyle { get; set; }
    public ICellStyle EmptyDataCellStyle { get; set; }
    public ICellStyle AttributeFilterTitleCellStyle { get; set; }
    public ICellStyle AttributeFilterCellStyle { get; set; }
    public ICellStyle LimitCellStyle { get; set; }
    public ICellStyle HyperLinkStyle { get; set; }
}
