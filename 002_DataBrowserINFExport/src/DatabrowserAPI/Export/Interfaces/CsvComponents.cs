using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using CsvHelper;
using DataBrowserAPI.JsonStat.Model.JsonStat;

namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// Builds the records of a CSV export and writes them with CsvHelper.
/// </summary>
public static class CsvComponents
{
    /// <summary>
    /// Sets a column of the record; an existing name gets the new value.
    /// </summary>
    public static void AddProperty(ExpandoObject record, string name, string value) =>
        ((IDictionary<string, object>)record)[name] = value;

    /// <summary>
    /// Writes a header with the first record's names, then each record's values in its own order.
    /// The parameter's separator (its first character) and text qualifier win over the config's (defaults "," and '"'); a field
    /// holding the separator, the qualifier or a line break is enclosed in the qualifier, which is doubled inside.
    /// </summary>
    public static void WriteRecords(string path, string separator, string configSeparator, string textQualifier,
        string configTextQualifier, List<object> records)
    {
        char delimiter = FirstNotEmpty(separator, configSeparator, ",")[0];
        string qualifier = FirstNotEmpty(textQualifier, configTextQualifier, "\"");
        using CsvWriter writer = CsvWriter.ToFile(path, CsvWriterOptions.Default with { Separator = delimiter, Mode = CsvMode.NoEscape });
        if (records.Count == 0)
            return;
        writer.WriteRecord(Qualify(((IDictionary<string, object>)records[0]).Keys, delimiter, qualifier));
        foreach (IDictionary<string, object> record in records)
            writer.WriteRecord(Qualify(record.Values.Select(v => (string)v), delimiter, qualifier));
    }

    private static string FirstNotEmpty(params string[] values) => values.First(v => !string.IsNullOrEmpty(v));

    private static string[] Qualify(IEnumerable<string> fields, char separator, string qualifier) =>
        fields.Select(f => f == null || (!f.Contains(separator) && !f.Contains(qualifier) && !f.Contains('\r') && !f.Contains('\n'))
            ? f : qualifier + f.Replace(qualifier, qualifier + qualifier) + qualifier).ToArray();

    /// <summary>
    /// The number in the format (a negative decimalNumber keeps it as it is), with the decimal separator
    /// in place of the point when one is given.
    /// </summary>
    public static string FormatCsvValue(double value, string formatNumberString, string decimalSeparator,
        int decimalNumber, string csvSeparator)
    {
        string text = decimalNumber < 0
            ? value.ToString(CultureInfo.InvariantCulture)
            : value.ToString(formatNumberString, CultureInfo.InvariantCulture);
        return string.IsNullOrEmpty(decimalSeparator) ? text : text.Replace(".", decimalSeparator);
    }

    /// <summary>
    /// The layout's FiltersValue as dimension position to the positions of its kept codes (comma separated).
    /// </summary>
    public static Dictionary<int, HashSet<int>> CreateCsvExportFilter(ExportLayout layout, JsonStatDataset dataset) =>
        layout.FiltersValue.ToDictionary(
            f => dataset.DimensionPosition(f.Key),
            f => f.Value.Split(',').Select(code => dataset.Dimension[f.Key].Category.Index[code]).ToHashSet());
}
