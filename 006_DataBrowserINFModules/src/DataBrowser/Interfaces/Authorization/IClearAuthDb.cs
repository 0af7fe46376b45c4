namespace DataBrowser.Interfaces.Authorization;

/// <summary>
/// Clears the authorization database.
/// </summary>
public interface IClearAuthDb
{
}
