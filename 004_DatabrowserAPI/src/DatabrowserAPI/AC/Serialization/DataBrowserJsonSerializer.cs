/*
 * Wraps Json.NET so each call picks between one shared settings object and Json.NET's global
 * defaults. The shared settings drop null-valued members on write and skip JSON nulls on read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DatabrowserAPI.AC.Serialization;

/// <summary>
/// Newtonsoft serialization shared by the back end; useSettings applies Settings, else Json.NET's defaults.
/// </summary>
public static class DataBrowserJsonSerializer
{
    /// <summary>
    /// Built once and shared by every call, so changing it changes all later calls.
    /// </summary>
    public static JsonSerializerSettings Settings { get; } = new JsonSerializerSettings
    {
        ContractResolver = new DefaultContractResolver(),
        NullValueHandling = NullValueHandling.Ignore
    };

    public static string SerializeObject(object value, bool useSettings)
    {
        return useSettings ? JsonConvert.SerializeObject(value, Settings) : JsonConvert.SerializeObject(value);
    }

    public static T DeserializeObject<T>(string value, bool useSettings)
    {
        return useSettings ? JsonConvert.DeserializeObject<T>(value, Settings) : JsonConvert.DeserializeObject<T>(value);
    }
}
