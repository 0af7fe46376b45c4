using DataBrowser.Interfaces.Authorization;

namespace DataBrowser.AC.Caches;

/// <summary>
/// Clears the authorization database.
/// </summary>
public class ClearAuthDb : IClearAuthDb
{
}
