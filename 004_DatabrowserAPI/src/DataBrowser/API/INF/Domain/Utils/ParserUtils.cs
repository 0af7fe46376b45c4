namespace Databrowser.API.INF.Domain.Utils {
  /// <summary>
  /// Parser utilities.
  /// </summary>
  public static class ParserUtils {

    /// <summary>
    /// Get the dataflow key (plus separated for naming issues) from a SDMX format (comma separated).
    /// </summary>
    public static string KeyFromSdmx (string agency, string id, string version) {
      // Example: agency "AG", id "DF", version "1.0" gives "AG+DF+1.0", which KeyFromModel splits
      // back into three parts.
      return $"{agency}+{id}+{version}";
    }

    /// <summary>
    /// Get the dataflow key with slash for uri.
    /// </summary>
    public static string UriSdmxFromKey (string agency, string id, string version) {
      // The order here is id, agency, version, unlike the other key builders: "DF/AG/1.0".
      return $"{id}/{agency}/{version}";
    }

    /// <summary>
    /// From the API models where the key is plus separated.
    /// </summary>
    public static string[] KeyFromModel (string keyModel) {
      // This splits on every plus. GetCodelist reads three parts, so its input needs at least two
      // plus signs.
      return keyModel.Split('+');
    }

    /// <summary>
    /// Get the identifier of the data node, dataflow.
    /// </summary>
    public static string KeyFromNodeDataflow (string nodeCode, string dataflowId) {
      // Example: node "N1" and dataflow "DF" give "N1,DF".
      return nodeCode + ',' + dataflowId;
    }

    /// <summary>
    /// Get the dataflow key with comma for uri.
    ///  </summary>
    public static string UriFromKey (string agency, string id, string version) {
      // Example: "AG,DF,1.0".
      return $"{agency},{id},{version}";
    }
  }
}
