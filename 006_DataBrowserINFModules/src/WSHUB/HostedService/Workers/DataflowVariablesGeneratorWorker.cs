using DataBrowser.Interfaces.Workers;

namespace WSHUB.HostedService.Workers;

/// <summary>
/// Generates the dataflows' variables.
/// </summary>
public class DataflowVariablesGeneratorWorker : IDataflowVariablesGeneratorWorker
{
}
