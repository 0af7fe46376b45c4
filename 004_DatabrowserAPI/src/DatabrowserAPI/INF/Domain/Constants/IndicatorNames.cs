/*
 * Read-only names for the indicator column, the marginal and result markers, and one indicator
 * attribute.
 */
namespace DatabrowserAPI.INF.Domain.Constants;

public static class IndicatorNames
{
    public static readonly string IndicatorColumnName = "INDICATOR";
    public static readonly string MarginalName = "MARGINAL";
    public static readonly string MarginalResult = "MarginalResult";
    public static readonly string ResultIndicator = "ResultIndicator";

    /// <summary>
    /// The names come in id/label pairs. Each label name is its id with a _LABEL suffix.
    /// </summary>
    public static readonly string IndicatorAttributeItemId = "NO_BRAREREL_DATA";
    public static readonly string IndicatorAttributeItemLabel = "NO_BRAREREL_DATA_LABEL";
    public static readonly string IndicatorAttributeId = "NOTES";
    public static readonly string IndicatorAttributeName = "NOTES_LABEL";
}
