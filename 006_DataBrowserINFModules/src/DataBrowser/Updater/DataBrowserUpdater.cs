using DatabrowserAPI.Interfaces.Updater;

namespace DataBrowser.Updater;

/// <summary>
/// Updates the database.
/// </summary>
public class DataBrowserUpdater : IUpdater
{
}
