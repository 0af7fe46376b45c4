/*
 * Sends any caller-chosen core-service operation with the given method, token and auth type, plus
 * a JSON body holding only the password. The operation string is appended to the adjusted service
 * URL. The raw response is returned, or null after logging when sending throws.
 */
using System;
using System.Net.Http;
using Microsoft.Extensions.Logging;

using DatabrowserAPI.INF.Http;
using DatabrowserAPI.AC.Serialization;
using Databrowser.API.INF.Domain.External;

namespace Databrowser.API.INF.CoreService {
  public static class CommonOperations {

    /// <summary>
    /// Make requests that only contains authorization (or nothing).
    /// </summary>
    public static string SendAuthOperation (string coreServiceUrl, string operation, HttpMethod method, string token, AuthType authType, string pwd, string userLang, ILogger logger) {

      // Fix url slash
      coreServiceUrl = HttpUtils.FixServiceUrl (coreServiceUrl);

      // Request address
      Uri requestAddress = new Uri (coreServiceUrl + operation);

      // External request object
      ExternalAuthorization nodePass = new ExternalAuthorization {
        Authorization = pwd
      };

      // Request
      StringContent httpContent = new StringContent (DataBrowserJsonSerializer.SerializeObject (nodePass, true), System.Text.Encoding.UTF8, "application/json");

      // Response
      string response;

      try {
        // The password body is built and passed for every method, including when pwd is null.
        response = HttpUtils.SendRequest (requestAddress, method, token, httpContent, authType, userLang);
      }
      catch (Exception e) {
        logger.LogError ($"Exception while connecting to Url : {coreServiceUrl}{operation} : {HttpUtils.GetExceptionMessage(e)}");
        return null;
      }
      finally {
        // Disposes the body on both the normal path and the exception path.
        httpContent.Dispose ();
      }

      return response;
    }
  }
}
