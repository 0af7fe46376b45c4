/*
 * Turns a JSON-stat dataset into CSV rows. Export walks the observation positions in ascending
 * order and converts each one to a coordinate. It drops positions rejected by the layout filter or
 * belonging to hidden variation series, and builds one ExpandoObject per remaining row. Each row
 * gets dimension columns, then the observation value, then observation, series and dataset
 * attribute columns; all rows are then passed to CsvComponents.WriteRecords. Column names follow
 * the LabelFormat parameter (name, id or both), and three per-record sets make clashing names
 * unique by appending a code, an id, " (DESC)", the attribute level or a counter.
 */
using DatabrowserAPI.Export.Interfaces;
using DataBrowser.INF.Export.Interfaces;
using DataBrowserAPI.JsonStat.Model;
using DataBrowserAPI.JsonStat.Model.JsonStat;
using System.Dynamic;
using Microsoft.Extensions.Logging;
using DataBrowserAPI.JsonStat.Model.JsonStat.Extensions;
using Attribute = DataBrowserAPI.JsonStat.Model.JsonStat.Extensions.Attribute;
using Constants = DatabrowserAPI.INF.Domain.Constants;

namespace DataBrowser.INF.Export;

/// <summary>
/// Reads the dataset, parameters, variation settings and export config through fields it does not
/// declare itself, so Export's call to InitExporter comes before every helper here.
/// </summary>
public class CsvExporter : CsvExcelExporter, IExporter
{
    private readonly ILogger<CsvExporter> _logger;   
    /// <summary>
    /// True when the layout carries no filter values; Export then builds no export filter and
    /// passes null to AreValidCoordinates.
    /// </summary>
    private bool _exportAllCsvData;
    /// <summary>
    /// The column names and ids taken in the record being written; they are cleared for each record,
    /// so every record is named the same way. The comparisons ignore case, so "Area" and "AREA"
    /// collide.
    /// </summary>
    private HashSet<string> _usedLabels = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Dimension ids written as columns in ID and BOTH modes; a dimension label or attribute name
    /// that equals one gets " (DESC)", and an attribute id that equals one gets its level suffix.
    /// </summary>
    private HashSet<string> _usedIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Attribute ids passed to GetUniqueAttributeId in this row; it only feeds the " (DESC)" check
    /// in GetUniqueAttributePropertyName, so it stays empty in NAME mode.
    /// </summary>
    private HashSet<string> _usedAttributeIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public CsvExporter(ILoggerFactory loggerFactory)
    {
        _logger = loggerFactory.CreateLogger<CsvExporter>();      
    }

    /// <summary>
    /// Returns the path from InitExporter after the CSV is written there. A position yields a row
    /// only when its coordinate is complete, passes the filter and is not a hidden variation
    /// series.
    /// </summary>
    public string Export(string json, ExportParameters parameters, ExportLayout layout,
        VariationParameters variationParameters, ExportConfig exportConfig)
    {
        _exportAllCsvData = (layout.FiltersValue == null);
        string exportPath = InitExporter(json, parameters, layout, variationParameters, exportConfig, ExporterType.Csv);
        InitHiddenIndexes();

        //Prepare all the record JSON objects in memory
        List<object> lstRecords = [];

        //Create a list with the dimension data information
        List<JsonStatDimensionData> lstDimensionData = CreateDimensionData();

        //Create a convenient reference to the attributes
        DatasetAttributes? attributes = null;
        // Only the first attribute set in the extension dictionary is used; with none, every
        // attribute step below is skipped.
        if (_jsonStatDataset.Extension.Attributes != null && _jsonStatDataset.Extension.Attributes.Any())
            attributes = _jsonStatDataset.Extension.Attributes.Values.FirstOrDefault()!;
        List<Attribute>? observationAttributes = attributes?.Observation;
        List<SeriesIndexEntry>? seriesAttributesIndex = attributes?.Index.GetSeriesAttributeIndex();
        List<Attribute>? seriesAttributes = attributes?.Series;
        List<int?>? datasetAttributesIndexes = attributes?.Index.GetDatasetAttributeIndex();
        List<Attribute>? datasetAttributes = attributes?.DataSet;

        //Get the id of the time dimension
        string timeDimensionId = _jsonStatDataset.Role.Time.FirstOrDefault()!;

        //Create a convenient reference to the variation dimension data
        JsonStatDimensionData? variationDimensionData = _variation.HasVariation ?
            lstDimensionData.Where(d => d.IsVariationDimension).FirstOrDefault() : null;

        //Start the iteration over all the data records
        int rowsCounter = 0;

        //Fill 2-position dictionary with export filter parameters, including 
        //the position in the cube for the dimension, and the list of positions to be exported for
        //that dimension.
        Dictionary<int, HashSet<int>>? exportFilter = _exportAllCsvData ? null : CsvComponents.CreateCsvExportFilter(_layout, _jsonStatDataset);

        //Iterate over all available records in the dataset
        foreach (long p in _jsonStatDataset.Value.Keys.OrderBy(p => p))
        {
            ObservationValue observationValue = _jsonStatDataset.Value[p];

            //Get the coordinate for each position
            int?[] coordinate = _jsonStatDataset.PositionToCoordinates(p);
            // A coordinate with a missing position can't be mapped to category codes, so the
            // position is skipped before the filter is even checked.
            if (coordinate.Any(c => !c.HasValue)) continue;

            //Create a new record
            if (!AreValidCoordinates(exportFilter, coordinate)) continue;
            var record = new ExpandoObject();
            // The name sets are reset for every row so each row makes the same collision choices
            // and so gets the same column names; kept across rows, the second row would find its
            // names taken and suffix them with its own codes.
            _usedLabels.Clear();
            _usedIds.Clear();
            _usedAttributeIds.Clear();
            //Write all the components of the record
            bool recordWritten = WriteDimensionsAndObservationValues(record, coordinate, observationValue, lstDimensionData, timeDimensionId,
                variationDimensionData!);

            //Write the values of the attributes
            if (recordWritten)
            {
                //Write the attributes calculated from the observation data
                if (attributes != null)
                {
                    // Observation attributes only need their definitions; the series and dataset
                    // groups below also need a non-empty index.
                    if (observationAttributes != null && observationAttributes.Any())
                        WriteObservationAttributes(record, p, attributes, observationAttributes);

                    if (seriesAttributesIndex != null && seriesAttributesIndex.Any() && seriesAttributes != null && seriesAttributes.Any())
                        WriteSerieAttributes(record, coordinate, seriesAttributesIndex, seriesAttributes);

                    if (datasetAttributesIndexes != null && datasetAttributesIndexes.Any() && datasetAttributes != null && datasetAttributes.Any())
                        WriteDatasetAttributes(record, datasetAttributesIndexes, datasetAttributes);
                }

                lstRecords.Add(record);
                // Only written rows are counted. With CsvMaxRows 1000 the loop stops right after
                // the 1000th row even if positions remain; 0 or less means no limit.
                rowsCounter += 1;
            }
            else
            {
                // Only rows of a switched-off trend or cyclical series reach here, and they don't
                // count toward CsvMaxRows.
                _logger.LogDebug("Record at position {position} not written", p);
            }

            //Stop the loop if we get to the max number of rows allowed...
            if (_exportConfig.CsvMaxRows > 0 && rowsCounter >= _exportConfig.CsvMaxRows) break;
        }

        //Export the record to a CSV file
        CsvComponents.WriteRecords(exportPath, _parameters.CsvSeparator, _exportConfig.CsvSeparator,
            _parameters.CsvTextQualifier, _exportConfig.CsvTextQualifier, lstRecords);

        return exportPath;
    }

    /// <summary>
    /// Builds one entry per dataset dimension with its label, data position and size, relabelling
    /// the variation dimension through GetVariationDimensionLabel. It then sorts by DataPosition so
    /// the i-th entry is paired with coordinate[i] in WriteDimensionsAndObservationValues.
    /// </summary>
    private List<JsonStatDimensionData> CreateDimensionData()
    {
        List<JsonStatDimensionData> lstDimensionData = [];
        foreach (string id in _jsonStatDataset.Id)
        {
            JsonStatDimensionData dimensionData = new()
            {
                Id = id,
                Label = _jsonStatDataset.Dimension[id].Label,
                DataPosition = _jsonStatDataset.DimensionPosition(id),
                Size = _jsonStatDataset.DimensionSize(id)
            };
            if (_variation.HasVariation)
            {
                if (dimensionData.IsVariationDimension)
                {
                    GetVariationDimensionLabel(dimensionData);
                }
            }
            lstDimensionData.Add(dimensionData);
        }

        //Reorder the dimensions by DataPosition before proceeding
        lstDimensionData = lstDimensionData
            .OrderBy(d => d.DataPosition).ToList();
        return lstDimensionData;
    }

    /// <summary>
    /// Returns false without adding anything when the row belongs to a variation series that is
    /// switched off. Otherwise it adds the columns of each dimension in DataPosition order, ends
    /// with the observation value and returns true.
    /// </summary>
    private bool WriteDimensionsAndObservationValues(ExpandoObject record, int?[] coordinate,
        ObservationValue observationValue,
        List<JsonStatDimensionData> lstDimensionData, string timeDimensionId,
        JsonStatDimensionData variationDimensionData)
    {
        //Check if variation value should be exported...
        string? variationValue = null;
        if (_variation.HasVariation)
        {
            // variationDimensionData is non-null only when HasVariation is true, which this branch
            // checks; the code is upper-cased so it compares with the invariant constants
            // regardless of case.
            int variationPosition = coordinate[variationDimensionData.DataPosition]!.Value;
            variationValue = _variationDimension!.Category.CodeByPosition(variationPosition)!.ToUpperInvariant();
            // For example, a row whose variation code equals the trend constant is dropped whole
            // when ShowTrend is off.
            if (variationValue == Constants.Variation.TrendInvariant && !_variation.ShowTrend) return false;
            if (variationValue == Constants.Variation.CyclicalInvariant && !_variation.ShowCyclical) return false;
        }

        //Iterate over all the coordinates in the current record
        for (int i = 0; i < coordinate.Length; i++)
        {
            //Get the dimension data information
            JsonStatDimensionData dimension = lstDimensionData[i];
            string dimensionId = dimension.Id;
            //Init the name and the value of the current property
            string propertyName = "";
            string propertyCode = "";
            string propertyLabel = "";
            // The variation dimension ignores LabelFormat. Its column is named from VariationLabel
            // and holds the trend, cyclical or plain value label chosen by the code.
            if (dimension.IsVariationDimension)
            {
                propertyName = ToUpperCaseFirstLetter(_variation.VariationLabel);
                propertyCode = variationValue!;
                if (variationValue == Constants.Variation.TrendInvariant)
                {
                    propertyLabel = _variation.TrendLabel;
                }
                else
                {
                    if (variationValue == Constants.Variation.CyclicalInvariant)
                    {
                        propertyLabel = _variation.CyclicalLabel;
                    }
                    else
                    {
                        propertyLabel = _variation.ValueLabel;
                    }
                }
                if (!_usedLabels.Add(propertyName))
                {
                    propertyName = $"{propertyName} ({propertyCode})";
                }

                CsvComponents.AddProperty(record, propertyName, propertyLabel);
            }
            else
            {
                propertyName = ToUpperCaseFirstLetter(dimension.Label);
                JsonStatDimension d = _jsonStatDataset.Dimension[dimension.Id];
                // The category code comes from the position held in coordinate[i], and its label
                // is then looked up by that code.
                propertyCode = d.Category.CodeByPosition(coordinate[i]!.Value)!;
                propertyLabel = ToUpperCaseFirstLetter(d.Category.Label[propertyCode])!;

                switch (_parameters.LabelFormat)
                {
                    case "LABEL_FORMAT_SELECTOR_FORMAT_NAME":
                    default:
                        // Add fails when a column with the same name, ignoring case, is already in
                        // this row; a second "Area" then becomes "Area (IT)", using the category
                        // code.
                        if (!_usedLabels.Add(propertyName))
                        {
                            propertyName = $"{propertyName} ({propertyCode})";
                        }
                        CsvComponents.AddProperty(record, propertyName, propertyLabel);
                        break;
                    // ID mode writes the code under the dimension id and records the id, so later
                    // label and attribute names can step around it.
                    case "LABEL_FORMAT_SELECTOR_FORMAT_ID":
                        CsvComponents.AddProperty(record, dimensionId, propertyCode);
                        _usedIds.Add(dimensionId);
                        break;
                    case "LABEL_FORMAT_SELECTOR_FORMAT_BOTH":
                        // In BOTH mode the time dimension gets a single column "Label (id)"
                        // holding the code, and it is added to neither name set.
                        if (dimensionId == timeDimensionId)
                        {
                            string timePropertyName = $"{propertyName} ({dimensionId})";
                            CsvComponents.AddProperty(record, timePropertyName, propertyCode);
                        }
                        else
                        {
                            // Other dimensions get the id column first, then a label column. A
                            // label equal to any id taken so far gets " (DESC)": dimension id
                            // "AREA" with label "Area" gives columns "AREA" and "Area (DESC)".
                            CsvComponents.AddProperty(record, dimensionId, propertyCode);
                            _usedIds.Add(dimensionId);
                            if (_usedIds.Contains(propertyName))
                            {
                                propertyName += " (DESC)";
                            }

                            if (!_usedLabels.Add(propertyName))
                            {
                                propertyName = $"{propertyName} ({propertyCode})";
                            }

                            CsvComponents.AddProperty(record, propertyName, propertyLabel);
                        }

                        break;
                }
            }
        }

        //Produce the observation value, which will always be the last
        //property in the record
        string? observationValueToken = GetStringObservationValue(observationValue);

        //If the observation value contains no data then export an empty string
        CsvComponents.AddProperty(record, _parameters.ObservationValueLabel, observationValueToken ?? "");

        //Indicate that the record has been exported
        return true;
    }


    /// <summary>
    /// Entry i of the position's attribute index holds the value index of observation attribute i,
    /// or null when unset. An unset entry or a missing index writes an empty value, so the
    /// attribute's columns still appear in the row.
    /// </summary>
    private void WriteObservationAttributes(ExpandoObject record, long position,
        DatasetAttributes attributes, List<Attribute> observationAttributes)
    {
        int?[] attributeIndex = attributes.Index.GetObservationAttributeIndex(position);
        for (int i = 0; i < observationAttributes.Count; i++)
        {
            Attribute attribute = observationAttributes[i];
            string attributeId = attribute.Id;
            string attributeName = attribute.Name;
            AttributeItem? attributeItem = null;
            if (attributeIndex != null)
            {
                int? index = attributeIndex[i];
                if (index != null)
                {
                    attributeItem = attribute.Values[index.Value];
                }
            }
            //Export the value of the attribute
            WriteAttribute(record, "OBS", attributeName, attributeId, attributeItem);

            // In BOTH mode this writes again the id column that WriteAttribute wrote, under its
            // unique name, holding the item id or an empty string when the observation has no
            // value for this attribute.
            if (_parameters.LabelFormat == "LABEL_FORMAT_SELECTOR_FORMAT_BOTH")
            {
                // GetUniqueAttributeId doesn't record its result in _usedIds, so this call yields
                // the same name WriteAttribute just used.
                string propertyName = GetUniqueAttributeId(attributeId, "OBS");
                string propertyCode = "";
                if (attributeItem != null)
                {
                    propertyCode = attributeItem.Id;
                }
                CsvComponents.AddProperty(record, propertyName, propertyCode);
            }            
        }
    }

    /// <summary>
    /// For each series attribute, takes the index entries whose coordinates match the observation
    /// and uses the first of them that sets a value for that attribute; with no such entry the
    /// column is written empty.
    /// </summary>
    private void WriteSerieAttributes(ExpandoObject record, int?[] coordinate,
        List<SeriesIndexEntry> seriesAttributesIndex, List<Attribute> seriesAttributes)
    {
        for (int i = 0; i < seriesAttributes.Count; i++)
        {
            Attribute attribute = seriesAttributes[i];

            AttributeItem? attributeItem = null;
            List<SeriesIndexEntry> indexMatches =
                seriesAttributesIndex.FindAll(entry => MatchCoordinate(coordinate, entry.Coordinates));
            if (indexMatches.Any())
            {
                IEnumerable<SeriesIndexEntry> index = indexMatches.Where(m => m.Attributes[i] != null);
                if (index.Any())
                {
                    attributeItem = attribute.Values[index.First().Attributes[i]!.Value];
                }
            }

            //Export the value of the attribute
            WriteAttribute(record, "SERIES", attribute.Name, attribute.Id, attributeItem);
        }
    }

    /// <summary>
    /// Null positions of the attribute coordinate act as wildcards, and positions past the
    /// observation's length are ignored. Observation [2,0,5] matches [2,null,5] and
    /// [null,null,null] but not [1,null,5], and an empty attribute coordinate matches every
    /// observation.
    /// </summary>
    private static bool MatchCoordinate(int?[] coordinateObs, int?[] coordinateAttr)
    {
        //Get how many positions has the both coordinates
        int minimumNumPosition = coordinateObs.Length;

        //Check for any (not-null) different value in the common (between both coordinates) positions
        int difValues = coordinateAttr
            .Where((c, idx) => (c != null && idx < minimumNumPosition && coordinateObs[idx] != c))
            .ToList().Count;

        //Return TRUE if the difference is zero, that is, both coordinates matches...
        return difValues == 0;
    }

    /// <summary>
    /// Entry i of the dataset index gives the value index of dataset attribute i. With an empty
    /// index every dataset attribute column is empty; the values don't depend on the row.
    /// </summary>
    private void WriteDatasetAttributes(ExpandoObject record, List<int?> datasetAttributesIndexes, List<Attribute> datasetAttributes)
    {
        for (int i = 0; i < datasetAttributes.Count; i++)
        {
            Attribute attribute = datasetAttributes[i];
            string attributeId = attribute.Id;
            string attributeName = attribute.Name;
            AttributeItem? attributeItem = null;
            if (datasetAttributesIndexes.Count > 0)
            {
                int? index = datasetAttributesIndexes[i];
                if (index != null) attributeItem = attribute.Values[index.Value];
            }

            //Export the value of the attribute
            WriteAttribute(record, "DATASET", attributeName, attributeId, attributeItem);
        }
    }

    /// <summary>
    /// Writes one attribute as one column, or two in BOTH mode. attrSuffix ("OBS", "SERIES" or
    /// "DATASET") enters a name only when it still clashes with one already taken.
    /// </summary>
    private void WriteAttribute(ExpandoObject record, string attrSuffix, string attrName, string attrId,
        AttributeItem? attrItem)
    {
        string propertyName = "";
        string propertyCode = "";
        string propertyLabel = "";
        switch (_parameters.LabelFormat)
        {
            case "LABEL_FORMAT_SELECTOR_FORMAT_NAME":
            default:
                //EXAMPLE: "Prefijo dato" --> "20240124"
                propertyName = GetUniqueAttributePropertyName(attrName, attrId, attrSuffix);
                propertyLabel = "";
                if (attrItem != null)
                {
                    // NAME mode falls back to the item id only when Name is null, while BOTH mode
                    // below also does so for blank names.
                    if (attrItem.Name == null)
                    {
                        propertyLabel = attrItem.Id;
                    }
                    else
                    {
                        propertyLabel = ToUpperCaseFirstLetter(attrItem.Name);
                    }
                }

                CsvComponents.AddProperty(record, propertyName, propertyLabel);
                break;
            case "LABEL_FORMAT_SELECTOR_FORMAT_ID":
                //EXAMPLE: "OECD_DF_PFL14" --> "20170801"
                propertyName = GetUniqueAttributeId(attrId, attrSuffix);
                propertyLabel = "";
                if (attrItem != null)
                {
                    propertyLabel = attrItem.Id;
                }

                CsvComponents.AddProperty(record, propertyName, propertyLabel);
                break;
            case "LABEL_FORMAT_SELECTOR_FORMAT_BOTH":
                //EXPORT ID COLUMN
                //EXAMPLE: "OECD_DF_PFL14" --> "20170801"
                propertyName = GetUniqueAttributeId(attrId, attrSuffix);
                propertyLabel = "";
                if (attrItem != null)
                {
                    propertyLabel = attrItem.Id;
                }
                CsvComponents.AddProperty(record, propertyName, propertyLabel);

                //EXPORT LABEL COLUMN
                //EXAMPLE: "Prefijo dato" + "OECD_DF_PFL14" --> "20170801"
                string localAttrName = attrName;
                // This checks dimension ids only. A clash with the attribute's own id is caught
                // inside GetUniqueAttributePropertyName through _usedAttributeIds, which
                // GetUniqueAttributeId filled just above.
                if (_usedIds.Contains(localAttrName))
                {
                    localAttrName += " (DESC)";
                }
                propertyName = GetUniqueAttributePropertyName(localAttrName, attrId, attrSuffix);
                propertyLabel = "";
                if (attrItem != null)
                {
                    if (string.IsNullOrWhiteSpace(attrItem.Name))
                    {
                        propertyLabel = attrItem.Id;
                    }
                    else
                    {
                        propertyLabel = ToUpperCaseFirstLetter(attrItem.Name);
                    }
                }
                CsvComponents.AddProperty(record, propertyName, propertyLabel);
                break;
        }
    }

    /// <summary>
    /// Renames in steps and records the result in _usedLabels: " (DESC)" if the name equals an
    /// attribute id used in this row, then " (id)" on a label clash, then " (suffix)" if still
    /// taken. For example, "Unit" against a dimension label "Unit" becomes "Unit (UNIT_MEASURE)",
    /// and "Unit (UNIT_MEASURE) (OBS)" if that is taken too.
    /// </summary>
    private string GetUniqueAttributePropertyName(string attrName, string attrId, string attrSuffix)
    {
        string attrUniqueName = attrName;
        if (_usedAttributeIds.Contains(attrUniqueName))
        {
            attrUniqueName += " (DESC)";
        }

        if (_usedLabels.Contains(attrUniqueName))
        {
            attrUniqueName = $"{attrUniqueName} ({attrId})";
            if (_usedLabels.Contains(attrUniqueName))
            {
                attrUniqueName = $"{attrUniqueName} ({attrSuffix})";
            }
        }

        var counter = 1;
        string testLabel = attrUniqueName;
        // Counters accumulate rather than replace: "X" becomes "X (1)", then "X (1) (2)", until a
        // free name turns up.
        while (_usedLabels.Contains(testLabel))
        {
            testLabel = $"{testLabel} ({counter++})";
        }

        _usedLabels.Add(testLabel);
        return testLabel;
    }

    /// <summary>
    /// Marks the id as used for the " (DESC)" check and returns it, suffixed by the level when it
    /// equals a dimension id, so "FREQ" becomes "FREQ (SERIES)". The result isn't added to
    /// _usedIds, and _usedIds doesn't change while attributes are written, so the same id and
    /// suffix give the same name within a row.
    /// </summary>
    private string GetUniqueAttributeId(string id, string suffix)
    {
        _usedAttributeIds.Add(id);
        string attrUniqueId = id;
        if (_usedIds.Contains(attrUniqueId))
        {
            attrUniqueId = $"{attrUniqueId} ({suffix})";
        }

        var counter = 1;
        string testLabel = attrUniqueId;
        while (_usedIds.Contains(testLabel))
        {
            testLabel = $"{testLabel} ({counter++})";
        }

        return testLabel;
    }

    /// <summary>
    /// A number goes through FormatCsvValue with the request's decimal settings, and a NaN falls
    /// back to the string form. A non-numeric value passes through as text, while an empty or null
    /// one becomes EmptyCellPlaceHolder.
    /// </summary>
    private string GetStringObservationValue(ObservationValue observationValue)
    {
        //If there is not a double value then...
        double? doubleValue = observationValue.Double;
        // A null observation is forced to an empty string: without a number it ends at
        // EmptyCellPlaceHolder, while a NaN null gives an empty cell.
        string? stringValue = observationValue.IsNull ? "" : observationValue.String;

        //Process the observation value or pass it through
        if (doubleValue != null)
        {
            if (double.IsNaN(doubleValue.Value)) return stringValue ?? "";
            return CsvComponents.FormatCsvValue(doubleValue.Value,
                _formatNumberString, _parameters.DecimalSeparator,
                _parameters.DecimalNumber, _exportConfig.CsvSeparator);
        }

        // Return value or empty string
        if (!string.IsNullOrEmpty(stringValue))
        {
            return stringValue;
        }
 
        return _parameters.EmptyCellPlaceHolder;
    }
}
