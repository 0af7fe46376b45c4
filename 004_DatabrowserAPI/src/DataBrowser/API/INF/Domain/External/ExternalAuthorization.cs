namespace Databrowser.API.INF.Domain.External {

  /// <summary>
  /// Password for external calls.
  /// </summary>
  public class ExternalAuthorization {
    /// <summary>
    /// Sent in the JSON request body; ExternalData adds further fields to it.
    /// </summary>
    public string Authorization { get; set; }
  }
}
