using DataBrowser.Interfaces.Workers;

namespace WSHUB.HostedService.Workers;

/// <summary>
/// Generates the dataflows' geographic levels.
/// </summary>
public class DataflowGeoLevelsGeneratorWorker : IDataflowGeoLevelsGeneratorWorker
{
}
