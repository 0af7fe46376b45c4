namespace DataBrowser.Interfaces.Workers;

/// <summary>
/// Generates the dataflows' geographic levels.
/// </summary>
public interface IDataflowGeoLevelsGeneratorWorker
{
}
