using System;
using System.Collections.Generic;
using System.Linq;
using DataBrowserAPI.JsonStat.Model;

namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// The dimensions of each layout place and the sizes of the sheet they give. The data matrix has a
/// row per section and row element (sections outer) and a column per column element.
/// </summary>
public class ExportDimensionData
{
    public List<JsonStatDimensionData> SectionDimensionsData { get; set; }
    public List<JsonStatDimensionData> RowDimensionsData { get; set; }
    public List<JsonStatDimensionData> ColumnDimensionsData { get; set; }
    public List<JsonStatDimensionData> FilterDimensionsData { get; set; }

    public int NumberOfSectionDimensions => SectionDimensionsData.Count;
    public int NumberOfRowDimensions => RowDimensionsData.Count;
    public int NumberOfColumnDimensions => ColumnDimensionsData.Count;
    public int NumberOfSectionElements => NumberOfElements(SectionDimensionsData);
    public int NumberOfRowElements => NumberOfElements(RowDimensionsData);
    public int NumberOfColumnElements => NumberOfElements(ColumnDimensionsData);
    public int NumberOfSectionAndRowElements => NumberOfSectionElements * NumberOfRowElements;

    /// <summary>
    /// Sheet rows above the data: one per column dimension, then the row dimensions' labels.
    /// </summary>
    public int RowsForHeader => NumberOfColumnDimensions + (NumberOfRowDimensions > 0 ? 1 : 0);

    /// <summary>
    /// Sheet columns left of the data: one per row dimension, at least one.
    /// </summary>
    public int ColumnsForHeader => Math.Max(NumberOfRowDimensions, 1);

    private static int NumberOfElements(List<JsonStatDimensionData> dimensions) =>
        dimensions.Aggregate(1, (product, dimension) => product * dimension.Size);
}
