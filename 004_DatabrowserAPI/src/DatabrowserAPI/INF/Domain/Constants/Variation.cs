/*
 * Id of a variation dimension and its three single-letter codes.
 */
namespace DatabrowserAPI.INF.Domain.Constants;

public static class Variation
{
    public const string Dimension = "AUTO.VARIATION";

    public const string TrendValue = "T";
    public const string CyclicalValue = "C";
    public const string Value = "V";

    /// <summary>
    /// Upper-cased forms. The constants are already upper case, so for example TrendInvariant still
    /// yields T.
    /// </summary>
    public static string DimensionInvariant => Dimension.ToUpperInvariant();
    public static string TrendInvariant => TrendValue.ToUpperInvariant();
    public static string CyclicalInvariant => CyclicalValue.ToUpperInvariant();
    public static string ValueInvariant => Value.ToUpperInvariant();
}
