/*
 * Runs the CSV and Excel exporters of ExporterFactory on a JSON-stat dataset file and on patched
 * copies of it. Each test reads the written file back, deletes it, and compares lines, cells, cell
 * comments and merged regions with expected text. Parameters sets the formats most expectations
 * rely on: two decimals with a comma, a semicolon separator, a single-quote qualifier and .. for
 * empty values.
 */
using System.Globalization;
using DataBrowser.INF.Export;
using DatabrowserAPI.Export.Interfaces;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Tests.Export;

/// <summary>
/// Exports Export/dataset.json: INDICATOR (POP, BIRTH) x GEO (IT, FR, DE) x TIME_PERIOD (2020-2022), 9 of the
/// 18 observations given (one null, none for DE), with observation, series and dataset attributes.
/// </summary>
public class ExportTests
{
    /// <summary>
    /// Read once and shared by every test; tests that need changes work on copies made by Patched.
    /// </summary>
    private static readonly string Json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Export", "dataset.json"));
    private static readonly ExporterFactory Factory = new(NullLoggerFactory.Instance);

    private static ExportParameters Parameters(string labelFormat = "LABEL_FORMAT_SELECTOR_FORMAT_NAME") => new()
    {
        LabelFormat = labelFormat, DecimalNumber = 2, DecimalSeparator = ",", CsvSeparator = ";", CsvTextQualifier = "'",
        ObservationValueLabel = "Value", EmptyCellPlaceHolder = "..", ExcelLimitMessage = "Too much data:",
        ExcelRowsLimitMessage = "rows", ExcelColumnsLimitMessage = "columns",
        DatasetAttributesLabel = "Dataset notes", SeriesAttributesLabel = "Series notes"
    };

    /// <summary>
    /// Only FiltersValue is set in the CSV layout, so Rows, Cols and the rest keep their defaults.
    /// </summary>
    private static string[] Csv(ExportParameters parameters, Dictionary<string, string> filtersValue = null,
        ExportConfig config = null, string json = null) =>
        ReadAndDelete(Factory.GetExporter("csv").Export(json ?? Json, parameters, new ExportLayout { FiltersValue = filtersValue }, null, config),
            File.ReadAllLines);

    /// <summary>
    /// Every Excel export uses the default Parameters. The workbook loads from an in-memory copy of
    /// the bytes, so the file can be deleted right after reading.
    /// </summary>
    private static XSSFWorkbook Excel(ExportLayout layout, ExportConfig config = null, string json = null) =>
        ReadAndDelete(Factory.GetExporter("Excel").Export(json ?? Json, Parameters(), layout, null, config),
            path => new XSSFWorkbook(new MemoryStream(File.ReadAllBytes(path))));

    /// <summary>
    /// Each call parses a fresh copy of Json, so a patch never changes the shared text.
    /// </summary>
    private static string Patched(Action<JObject> patch)
    {
        JObject dataset = JObject.Parse(Json);
        patch(dataset);
        return dataset.ToString();
    }

    /// <summary>
    /// The file is deleted only after read returns; if read throws, the file stays.
    /// </summary>
    private static T ReadAndDelete<T>(string path, Func<string, T> read)
    {
        T content = read(path);
        File.Delete(path);
        return content;
    }

    /// <summary>
    /// Numbers print with the invariant culture, so 59.6 keeps its point on any machine; a missing
    /// row reads as an empty string.
    /// </summary>
    private static string Row(ISheet sheet, int row) => string.Join(" | ", sheet.GetRow(row)?.Cells.Select(c =>
        c.CellType == CellType.Numeric ? c.NumericCellValue.ToString(CultureInfo.InvariantCulture) : c.StringCellValue) ?? []);

    private static string Comment(ISheet sheet, string address) =>
        sheet.GetCellComment(new CellAddress(address))?.String.String;

    /// <summary>
    /// Merged regions as A1-style ranges, in the sheet's order.
    /// </summary>
    private static string[] Merged(ISheet sheet) => sheet.MergedRegions.Select(r => r.FormatAsString()).ToArray();

    [Fact]
    public void Csv_NameFormat_WritesEveryObservationWithTheParametersFormats()
    {
        // Only the 9 given observations become rows, the null one as ..; 59.6 becomes 59,60 from
        // two decimals with a comma, and "Births; live" contains the separator, so it is wrapped
        // in the ' qualifier.
        Assert.Equal(new[]
        {
            "Indicator;Territory;Time;Value;Observation status;Source;Unit multiplier",
            "Population;Italy;2020;59,60;Normal;Register;Thousands",
            "Population;Italy;2021;59,10;;Register;Thousands",
            "Population;Italy;2022;58,90;Estimated;Register;Thousands",
            "Population;France;2020;67,40;;Census;Thousands",
            "Population;France;2022;68,00;Estimated;Census;Thousands",
            "'Births; live';Italy;2020;404,90;;Register;Thousands",
            "'Births; live';Italy;2021;..;;Register;Thousands",
            "'Births; live';Italy;2022;393,30;;Register;Thousands",
            "'Births; live';France;2020;735,20;;;Thousands"
        }, Csv(Parameters()));
    }

    [Theory]
    [InlineData("LABEL_FORMAT_SELECTOR_FORMAT_ID", "INDICATOR;GEO;TIME_PERIOD;Value;OBS_STATUS;SOURCE;UNIT_MULT",
        "POP;IT;2020;59,60;A;REG;3")]
    [InlineData("LABEL_FORMAT_SELECTOR_FORMAT_BOTH",
        "INDICATOR;Indicator (DESC);GEO;Territory;Time (TIME_PERIOD);Value;OBS_STATUS;Observation status;SOURCE;Source (DESC);UNIT_MULT;Unit multiplier",
        "POP;Population;IT;Italy;2020;59,60;A;Normal;REG;Register;3;Thousands")]
    public void Csv_IdAndBothFormats_WriteCodesAndLabelColumns(string labelFormat, string header, string firstRow)
    {
        // The header plus one line per given observation, as in the name format.
        string[] lines = Csv(Parameters(labelFormat));

        Assert.Equal(10, lines.Length);
        Assert.Equal(header, lines[0]);
        Assert.Equal(firstRow, lines[1]);
    }

    [Fact]
    public void Csv_FiltersValueAndMaxRows_CutTheRows()
    {
        // Keeping GEO IT leaves the header and Italy's 6 observations, 3 for each indicator.
        string[] italy = Csv(Parameters(), new() { ["GEO"] = "IT" });
        Assert.Equal(7, italy.Length);
        Assert.All(italy.Skip(1), line => Assert.Contains(";Italy;", line));

        // Comma-separated filter values are alternatives: FR or DE with BIRTH leaves only France
        // 2020, since DE has no observations.
        Assert.Equal("'Births; live';France;2020;735,20;;;Thousands",
            Assert.Single(Csv(Parameters(), new() { ["GEO"] = "FR,DE", ["INDICATOR"] = "BIRTH" }).Skip(1)));

        // No separator or qualifier in the parameters: the config's are used.
        ExportParameters parameters = Parameters();
        parameters.CsvSeparator = parameters.CsvTextQualifier = null;
        // CsvMaxRows 2 counts data rows only: after the header is skipped, exactly two rows
        // remain.
        var config = new ExportConfig { CsvMaxRows = 2, CsvSeparator = "|", CsvTextQualifier = "\"" };
        Assert.Equal(new[] { "Population|Italy|2020|59,60|Normal|Register|Thousands", "Population|Italy|2021|59,10||Register|Thousands" },
            Csv(parameters, config: config).Skip(1));
    }

    [Fact]
    public void Csv_ValueAsArray_GivesEveryPositionWithNullsAsPlaceholder()
    {
        // Rewrites value from an object keyed by position to an 18-entry array, with null wherever
        // the object had no key.
        string json = Patched(d => d["value"] = new JArray(Enumerable.Range(0, 18).Select(p => d["value"][p.ToString()] ?? JValue.CreateNull())));

        string[] lines = Csv(Parameters(), json: json);

        Assert.Equal(19, lines.Length);
        Assert.Equal("Population;Italy;2020;59,60;Normal;Register;Thousands", lines[1]);
        Assert.Equal("Population;France;2021;..;;Census;Thousands", lines[5]);
    }

    [Fact]
    public void Csv_ClashingLabelsAndIds_KeepEveryColumnInEveryRecord()
    {
        // Two dimensions labelled alike, whose codes meet from the second record on.
        string[] dimensions = Csv(Parameters(), json: Patched(d => d["dimension"]["INDICATOR"] = JObject.Parse(
            """{ "label": "Territory", "category": { "index": ["IT", "FR"], "label": { "IT": "Population", "FR": "Births" } } }""")));
        // In the second record both dimensions hold code IT, yet each keeps its own column:
        // Population from the patched dimension and Italy from GEO.
        Assert.Equal("Territory;Territory (IT);Time;Value;Observation status;Source;Unit multiplier", dimensions[0]);
        Assert.Equal("Population;Italy;2021;59,10;;Register;Thousands", dimensions[2]);

        // An observation attribute named as the series attribute.
        string[] names = Csv(Parameters(), json: Patched(d => d.SelectToken("extension.attributes.DF_DEMO.observation[0]")["name"] = "Source"));
        // The observation attribute keeps the name Source, and the series attribute that shares it
        // gets its id in brackets, Source (SOURCE).
        Assert.Equal(new[] { "Indicator;Territory;Time;Value;Source;Source (SOURCE);Unit multiplier",
            "Population;Italy;2020;59,60;Normal;Register;Thousands" }, names.Take(2));

        // An observation attribute with a dimension's id.
        string ids = Patched(d => d.SelectToken("extension.attributes.DF_DEMO.observation[0]")["id"] = "GEO");
        // In the id format, the observation attribute renamed GEO is headed GEO (OBS) to stay
        // apart from the dimension. In the both format, the row still holds all twelve values.
        Assert.Equal(new[] { "INDICATOR;GEO;TIME_PERIOD;Value;GEO (OBS);SOURCE;UNIT_MULT", "POP;IT;2020;59,60;A;REG;3" },
            Csv(Parameters("LABEL_FORMAT_SELECTOR_FORMAT_ID"), json: ids).Take(2));
        Assert.Equal("POP;Population;IT;Italy;2020;59,60;A;Normal;REG;Register;3;Thousands",
            Csv(Parameters("LABEL_FORMAT_SELECTOR_FORMAT_BOTH"), json: ids)[1]);
    }

    [Fact]
    public void Excel_FilterLayout_GivesOneSheetPerFilterValueWithData()
    {
        // An unknown format gives null rather than an exception.
        Assert.Null(Factory.GetExporter("pdf"));

        using XSSFWorkbook workbook = Excel(new ExportLayout { Rows = ["INDICATOR"], Cols = ["TIME_PERIOD"], Filters = ["GEO"] });

        // Each GEO value with data gets a sheet named by its label; DE has no observations and no
        // sheet.
        Assert.Equal(new[] { "Italy", "France" }, Enumerable.Range(0, workbook.NumberOfSheets).Select(workbook.GetSheetName));
        ISheet italy = workbook.GetSheet("Italy");
        // Row 0 is the dataset title, and row 1 the filter value, with its series attribute as a
        // comment on A2.
        Assert.Equal("Population and births", Row(italy, 0));
        Assert.Equal("Territory: Italy", Row(italy, 1));
        Assert.Equal("Source: Register", Comment(italy, "A2"));
        // Row 3 holds the column dimension's values, and row 4 the row dimension's label, whose
        // empty cells B5:D5 are merged.
        Assert.Equal("Time | 2020 | 2021 | 2022", Row(italy, 3));
        Assert.Equal("indicator |  |  | ", Row(italy, 4));
        Assert.Equal("Population | 59.6 | 59.1 | 58.9", Row(italy, 5));
        // D6 holds Population in 2022, and its Estimated status becomes a comment on that value
        // cell.
        Assert.Equal("Observation status: Estimated", Comment(italy, "D6"));
        Assert.Equal("Births; live | 404.9 | .. | 393.3", Row(italy, 6));
        // Notes follow the table after a blank row: dataset attributes first, then series
        // attributes with their dimension values before ->. France's Census source is listed even
        // on the Italy sheet.
        Assert.Equal(new[] { "Dataset notes", "Unit multiplier: Thousands", "Series notes",
            "indicator: Population, Territory: France -> Source: Census" }, new[] { 8, 9, 10, 11 }.Select(r => Row(italy, r)));
        Assert.Equal(new[] { "B5:D5" }, Merged(italy));

        ISheet france = workbook.GetSheet("France");
        // France has no 2021 observation, so its sheet has only the 2020 and 2022 columns; the
        // missing 2022 birth value shows as ..
        Assert.Equal("Time | 2020 | 2022", Row(france, 3));
        Assert.Equal("Births; live | 735.2 | ..", Row(france, 6));
    }

    [Fact]
    public void Excel_SeriesAttributeRelatedToADimensionNotInTheDataset_KeepsItsNote()
    {
        // Relating the series attribute to GEO and to REGION, a dimension the dataset lacks, must
        // still leave its note on A2.
        string json = Patched(d => d.SelectToken("extension.attributes.DF_DEMO.series[0].relationship")["dimensions"] = new JArray("GEO", "REGION"));

        using XSSFWorkbook workbook = Excel(new ExportLayout { Rows = ["INDICATOR"], Cols = ["TIME_PERIOD"], Filters = ["GEO"] }, json: json);

        Assert.Equal("Source: Register", Comment(workbook.GetSheet("Italy"), "A2"));
    }

    [Fact]
    public void Excel_SectionsAndNestedHeaders_GiveTitleRowsAndMergedRepeats()
    {
        using XSSFWorkbook sections = Excel(new ExportLayout { Sections = ["GEO"], Rows = ["INDICATOR"], Cols = ["TIME_PERIOD"] });
        // With sections, each GEO value is a title row merged across the table. The sheet takes
        // the dataset title as its name, and every time period stays a column, so France's missing
        // 2021 shows as ..
        ISheet sheet = sections.GetSheet("Population and births");
        Assert.Equal(new[] { "Territory: Italy |  |  | ", "Population | 59.6 | 59.1 | 58.9", "Births; live | 404.9 | .. | 393.3",
            "Territory: France |  |  | ", "Population | 67.4 | .. | 68", "Births; live | 735.2 | .. | ..", "", "Dataset notes" },
            Enumerable.Range(3, 8).Select(r => Row(sheet, r)));
        Assert.Equal(new[] { "B3:D3", "A4:D4", "A7:D7" }, Merged(sheet));

        using XSSFWorkbook rows = Excel(new ExportLayout { Rows = ["GEO", "INDICATOR"], Cols = ["TIME_PERIOD"] });
        // With two row dimensions, each GEO value is merged down over its two indicator rows,
        // A4:A5 and A6:A7.
        Assert.Equal(new[] { "A2:B2", "C3:E3", "A4:A5", "A6:A7" }, Merged(rows.GetSheetAt(0)));

        using XSSFWorkbook cols = Excel(new ExportLayout { Rows = ["INDICATOR"], Cols = ["GEO", "TIME_PERIOD"] });
        // Nested column headers repeat the outer GEO label over each time period, and the repeats
        // are merged: B2:D2 for Italy's three and E2:F2 for France's two.
        Assert.Equal("Territory | Italy | Italy | Italy | France | France", Row(cols.GetSheetAt(0), 1));
        Assert.Equal(new[] { "B2:D2", "E2:F2", "B4:F4" }, Merged(cols.GetSheetAt(0)));
    }

    [Fact]
    public void Excel_Limits_WriteTheMessageAndCapRowsColumnsAndSheets()
    {
        var config = new ExportConfig { MaxExcelSheets = 1, MaxRowsPerSheet = 1, MaxColsPerSheet = 2 };

        using XSSFWorkbook workbook = Excel(new ExportLayout { Rows = ["INDICATOR"], Cols = ["TIME_PERIOD"], Filters = ["GEO"] }, config);

        // MaxExcelSheets 1 leaves only Italy's sheet, and France's is dropped.
        Assert.Equal(1, workbook.NumberOfSheets);
        ISheet italy = workbook.GetSheet("Italy");
        // The limit message takes row 1 and lists the exceeded limits, so the filter line and the
        // table move down one row.
        Assert.Equal("Too much data: rows,columns", Row(italy, 1));
        Assert.Equal("Territory: Italy", Row(italy, 2));
        Assert.Equal("Time | 2020 | 2021", Row(italy, 4));
        // One row and two columns leave only Population for 2020 and 2021.
        Assert.Equal("Population | 59.6 | 59.1", Row(italy, 6));
        // The Births row falls past the row limit, so row 7 stays empty.
        Assert.Equal("", Row(italy, 7));
    }
}
