namespace DataBrowser.Interfaces.Configuration;

/// <summary>
/// Identity settings: token lifespan in minutes (0: the default) and the password policy.
/// </summary>
public class AuthenticationConfig
{
    public int DataProtectionTokenLifespan { get; set; }

    public UserPolicy UserPolicy { get; set; }
}
