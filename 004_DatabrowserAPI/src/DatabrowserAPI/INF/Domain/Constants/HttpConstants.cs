/*
 * CreateHttpClient reads the timeout in minutes. All three values are settable defaults shared
 * across the process.
 */
namespace DatabrowserAPI.INF.Domain.Constants;

public static class HttpConstants
{
    public static int RequestTimeOutMinutes { get; set; } = 5;
    public static long BigResponseTime { get; set; } = 180000;
    public static long BigResponseSize { get; set; } = 100000000;
}
