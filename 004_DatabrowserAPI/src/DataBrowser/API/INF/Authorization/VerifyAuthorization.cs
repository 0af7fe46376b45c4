/*
 * Checks with the core service whether the caller's bearer token may access the given nodes, and
 * reports the outcome as a bool. The token and user language come from the request headers. The
 * node ids, each paired with the auth string, are posted as a JSON array to the token-verification
 * operation. The result depends only on whether HttpUtils.SendRequest throws: a missing token or
 * any exception yields false, and the response body is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

using DatabrowserAPI.Utility.HttpHeader;
using DatabrowserAPI.INF.Http;
using DatabrowserAPI.INF.Domain.Authorization;

using DatabrowserAPI.AC.Serialization;
using Databrowser.API.INF.Domain.Constants;

namespace Databrowser.API.INF.Authorization {
  public static class VerifyAuthorization {

    public static bool IsAuthorized (List<int> nodeIds, IHeaderDictionary headerDictionary, ILogger logger, string auth, string coreServiceUrl) {

      // Get the header token
      string headerToken = TokenUtility.GetBearerTokenFromRequestHeader(headerDictionary);

      // Get user language
      string userLang = LanguageUtility.GetUserLanguage (headerDictionary);

      // Nodes list
      List<int?> nodes;

      // If empty request general nodeID if not request the selected ones
      if (nodeIds == null || !nodeIds.Any ()) {
        // A single null entry produces one NodeAuthorization whose NodeId is null. For example,
        // nodeIds null with auth "x" posts exactly one entry.
        nodes = new List<int?> { null };
      }
      else {
        nodes = new List<int?> ();

        foreach (var nodeId in nodeIds) {
          nodes.Add (nodeId);
        }
      }

      // Return false if no token provided
      if (string.IsNullOrEmpty (headerToken)) {
        logger.LogDebug ("Token not defined");
        // The token is checked before any content is built, so nothing needs disposing on this
        // early return.
        return false;
      }

      // Fill Http request content
      List<NodeAuthorization> nodesAuth = new List<NodeAuthorization> ();

      // Include authorization if exists
      if (!string.IsNullOrWhiteSpace (auth)) {
        // With a blank auth no entries are added, but an empty array is still posted. With auth
        // set, nodeIds [3, 7] gives two entries that share the same auth.
        foreach (var node in nodes) {
          NodeAuthorization nodeAuth = new NodeAuthorization {
            Authorization = auth,
            NodeId = node
          };

          nodesAuth.Add (nodeAuth);
        }
      }

      // Create request Content from list
      StringContent httpContent = new StringContent (DataBrowserJsonSerializer.SerializeObject (nodesAuth.ToArray (), true), Encoding.UTF8, "application/json");

      // Fix url slash
      coreServiceUrl = HttpUtils.FixServiceUrl (coreServiceUrl);

      // Request url
      Uri requestAddress = new Uri (coreServiceUrl + ServiceOperations.VerifyToken);

      try {
        HttpUtils.SendRequest (requestAddress, HttpMethod.Post, headerToken, httpContent, AuthType.Bearer, userLang);
      }
      catch (Exception e) {
        logger.LogError ($"Exception while connecting to Url : {coreServiceUrl}{ServiceOperations.VerifyToken} : {HttpUtils.GetExceptionMessage(e)}");
        return false;
      }
      finally {
        // Runs on both the authorized and the failed return paths.
        httpContent.Dispose ();
      }

      logger.LogDebug ("Request authorized");

      return true;
    }
  }
}
