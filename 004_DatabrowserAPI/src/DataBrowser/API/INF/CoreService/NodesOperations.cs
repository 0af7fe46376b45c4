/*
 * Reads a node's configuration from the core service with a bearer-token GET. Returns the raw
 * response, or null after logging when sending throws.
 */
using System;
using System.Net.Http;

using Microsoft.Extensions.Logging;
using DatabrowserAPI.INF.Http;
using Databrowser.API.INF.Domain.Constants;

namespace Databrowser.API.INF.CoreService {
  public class NodesOperations {

    /// <summary>
    /// Request the node configuration.
    /// </summary>
    public static string GetNodeConfig (string coreServiceUrl, int nodeId, string token, string userLang, ILogger logger) {
      // For nodeId 5 the path is Nodes/5/, appended to the adjusted service URL.
      string operation = ServiceOperations.NodeConfig (nodeId);
      coreServiceUrl = HttpUtils.FixServiceUrl(coreServiceUrl);

      Uri requestAddress = new Uri (coreServiceUrl + operation);
      string response;

      try {
        // No request body is sent, so there is no content to dispose afterwards.
        response = HttpUtils.SendRequest (requestAddress, HttpMethod.Get, token, null, AuthType.Bearer, userLang);
      }
      catch (Exception e) {
        logger.LogError ($"Exception while connecting to Url : {coreServiceUrl}{operation} : {HttpUtils.GetExceptionMessage(e)}");
        return null;
      }

      return response;
    }
  }
}
