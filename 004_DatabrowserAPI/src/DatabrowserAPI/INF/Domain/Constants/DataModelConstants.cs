/*
 * Default ids for the time and frequency dimensions and for the order and not-displayed
 * annotations. Because the setters are public, any code can reassign them for the whole process.
 */
namespace DatabrowserAPI.INF.Domain.Constants;

public static class DataModelConstants
{
    public static string TimeDimensionId { get; set; } = "TIME_PERIOD";
    public static string FreqDimensionId { get; set; } = "FREQ";
    public static string OrderAnnotationId { get; set; } = "ORDER";
    public static string NotDisplayedAnnotationId { get; set; } = "NOT_DISPLAYED";
}
