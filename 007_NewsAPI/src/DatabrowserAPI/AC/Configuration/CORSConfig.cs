namespace DatabrowserAPI.AC.Configuration;

/// <summary>
/// The General:CORS settings; Enable registers and applies the "AllowAll" policy.
/// </summary>
public class CORSConfig
{
    public bool Enable { get; set; }
}
