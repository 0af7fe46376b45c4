namespace Databrowser.API.INF.Domain.Constants {
  /// <summary>
  /// Definition of the service operations.
  /// </summary>
  public static class ServiceOperations {

    // Data requests

    /// <summary>
    /// Verify token.
    /// </summary>
    public static string VerifyToken {
      // These paths are relative and end with a slash; they are appended to the service URL after
      // FixServiceUrl.
      get { return "Verify/Token/"; }
    }

    /// <summary>
    /// Data.
    /// </summary>
    public static string DataflowData (int nodeId, string datasetId) {
      // Example: node 3 and dataset "DF" give "Nodes/3/Datasets/DF/Data/". The dataset id is
      // inserted unescaped.
      return "Nodes/" + nodeId + "/Datasets/" + datasetId + "/Data/";
    }

    // Codelist requests

    /// <summary>
    /// Codelist.
    /// </summary>
    public static string Codelist (string nodeId, string id, string agencyId, string version) {
      // Node id is a string here, unlike DataflowData and NodeConfig. Example:
      // "Nodes/N1/Codelist/CL/AG/1.0/".
      return "Nodes/" + nodeId + "/Codelist/" + id + "/" + agencyId + "/" + version + "/";
    }

    // Private data data management

    /// <summary>
    /// Delete all private data files from the Node.
    /// </summary>
    public static string DeletePrivateData (string nodeId) {
      return "PrivateData/Delete/" + nodeId + "/";
    }

    /// <summary>
    /// Authorize or deny user access to the dataset.
    /// </summary>
    public static string AuthPrivateData (string nodeId, int userId, string datasetId) {
      // Example: node "N1", user 7 and dataset "DF" give "Auth/N1/PrivateData/7/DF/".
      return "Auth/" + nodeId + "/PrivateData/" + userId + "/" + datasetId + "/";
    }

    // Nodes data management

    /// <summary>
    /// Get all the information of the data node.
    /// </summary>
    public static string NodeConfig (int nodeId) {
      return "Nodes/" + nodeId + "/";
    }

    // Cache Operations

    /// <summary>
    /// Delete all the entities from the cache.
    /// </summary>
    public static string ClearCatalogCache(string nodeCode) {
      // The trailing path segment is always false.
      return "MemoryCache/Clear/CatalogTree/NodesCode/" + nodeCode + "/false/";
    }

    /// <summary>
    /// Wake operation.
    /// </summary>
    public static string Wake {
      get { return "Wake/"; }
    }

    /// <summary>
    /// Logged users.
    /// </summary>
    public static string LoggedUsers {
      get { return "LoggedUsers/"; }
    }

    /// <summary>
    /// Clear geo info cache.
    /// </summary>
    public static string ClearGeoInfoCache {
      get { return "GeoInfo/Cache/Clear/"; }
    }
  }
}
