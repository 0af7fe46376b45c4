/*
 * Settings for a core service: a base URL and an external-auth value.
 */
namespace DatabrowserAPI.INF.Domain.Configuration;

public class CoreServiceConfig
{
    public string Url { get; set; }
    public string ExternalAuth { get; set; }
}
