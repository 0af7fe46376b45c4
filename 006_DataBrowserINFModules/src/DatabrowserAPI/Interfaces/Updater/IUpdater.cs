namespace DatabrowserAPI.Interfaces.Updater;

/// <summary>
/// Updates the database.
/// </summary>
public interface IUpdater
{
}
