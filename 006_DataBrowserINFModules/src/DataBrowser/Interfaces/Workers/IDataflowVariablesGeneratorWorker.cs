namespace DataBrowser.Interfaces.Workers;

/// <summary>
/// Generates the dataflows' variables.
/// </summary>
public interface IDataflowVariablesGeneratorWorker
{
}
