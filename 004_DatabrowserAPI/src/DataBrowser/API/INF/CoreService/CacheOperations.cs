/*
 * Sends cache-clearing requests to the core service. Each returns the raw response string, or null
 * after logging the URL and error when sending throws. The catalog clear posts with no body, no
 * token and no auth type. The geo-info clear puts the password in a JSON body and passes no user
 * language.
 */
using System;
using System.Net.Http;
using Microsoft.Extensions.Logging;

using DatabrowserAPI.INF.Http;
using DatabrowserAPI.AC.Serialization;
using Databrowser.API.INF.Domain.Constants;
using Databrowser.API.INF.Domain.External;

namespace Databrowser.API.INF.CoreService {
  public class CacheOperations {

    #region General

    /// <summary>
    /// Clear dataflow lists cache.
    /// </summary>
    public static string ClearCatalogCache (string coreServiceUrl, string nodeId, string userLang, ILogger logger) {
      // For nodeId "N1" the path is MemoryCache/Clear/CatalogTree/NodesCode/N1/false/, appended to
      // the adjusted service URL.
      string operation = ServiceOperations.ClearCatalogCache (nodeId);
      coreServiceUrl = HttpUtils.FixServiceUrl (coreServiceUrl);

      Uri requestAddress = new Uri (coreServiceUrl + operation);
      string response;

      try {
        response = HttpUtils.SendRequest (requestAddress, HttpMethod.Post, null, null, AuthType.None, userLang);
      }
      catch (Exception e) {
        logger.LogError ($"Exception while connecting to Url : {coreServiceUrl}{operation} : {HttpUtils.GetExceptionMessage(e)}");
        // A null return means the send failed, so callers must check for it before using the
        // response.
        return null;
      }

      return response;
    }

    public static string ClearGeoInfoCache(string coreServiceUrl, string pwd, ILogger logger) {
      string operation = ServiceOperations.ClearGeoInfoCache;
      coreServiceUrl = HttpUtils.FixServiceUrl(coreServiceUrl);

      Uri requestAddress = new Uri(coreServiceUrl + operation);

      ExternalAuthorization nodePass = new ExternalAuthorization {
        Authorization = pwd
      };

      StringContent httpContent = new StringContent(DataBrowserJsonSerializer.SerializeObject(nodePass, true), System.Text.Encoding.UTF8, "application/json");

      string response;

      try {
        response = HttpUtils.SendRequest(requestAddress, HttpMethod.Post, null, httpContent, AuthType.None, null);
      }
      catch (Exception e) {
        logger.LogError($"Exception while connecting to Url : {coreServiceUrl}{operation} : {HttpUtils.GetExceptionMessage(e)}");
        return null;
      }
      finally {
        // The body is disposed whether the send succeeds or throws; the catalog clear has no
        // content to dispose.
        httpContent.Dispose();
      }

      return response;
    }

    #endregion
  }
}
