/*
 * Manages private data on a core-service node: deleting it, granting or denying a user's access to
 * a dataset, and listing logged users. Each method builds an operation path and posts or puts a
 * JSON body that carries the password. Each returns the raw response string, or null after logging
 * when sending throws. Only the access change also sends a bearer token; deletion and the
 * logged-users query use no auth type and rely on the password in the body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Microsoft.Extensions.Logging;
using DatabrowserAPI.AC.Serialization;
using DatabrowserAPI.INF.Http;
using Databrowser.API.INF.Domain.Constants;
using Databrowser.API.INF.Domain.External;

namespace Databrowser.API.INF.CoreService {
  public class PrivateDataOperations {

    /// <summary>
    /// Request to delete private data for an user. If userId info is null all the private data will be deleted.
    /// </summary>
    public static string DeletePrivateData (string coreServiceUrl, string nodeId, int? userId, List<string> datasetIds, string pwd, string userLang, ILogger logger) {
      string operation = ServiceOperations.DeletePrivateData (nodeId);
      coreServiceUrl = HttpUtils.FixServiceUrl(coreServiceUrl);

      Uri requestAddress = new Uri (coreServiceUrl + operation);

      // A single body carries the dataset ids, the password and the optional user id, so the whole
      // deletion scope goes in one POST.
      ExternalData nodePass = new ExternalData {
        DataflowIds = datasetIds,
        Authorization = pwd,
        UserId = userId
      };

      StringContent httpContent = new StringContent (DataBrowserJsonSerializer.SerializeObject (nodePass, true), System.Text.Encoding.UTF8, "application/json");

      string response;

      try {
        response = HttpUtils.SendRequest (requestAddress, HttpMethod.Post, null, httpContent, AuthType.None, userLang);
      }
      catch (Exception e) {
        logger.LogError ($"Exception while connecting to Url : {coreServiceUrl}{operation} : {HttpUtils.GetExceptionMessage(e)}");
        return null;
      }
      finally {
        httpContent.Dispose ();
      }

      return response;
    }

    /// <summary>
    /// Request that allows or denies an user to see a dataset with private data.
    /// </summary>
    public static string AuthPrivateData (string coreServiceUrl, string nodeId, int userId, string dataflowUri, string token, string pwd, string userLang, ILogger logger) {
      // dataflowUri is concatenated verbatim into the path. For example, nodeId "N1", userId 7 and
      // "A/B/1.0" give Auth/N1/PrivateData/7/A/B/1.0/, so any slashes in it become extra path
      // segments.
      string operation = ServiceOperations.AuthPrivateData (nodeId, userId, dataflowUri);
      coreServiceUrl = HttpUtils.FixServiceUrl(coreServiceUrl);

      Uri requestAddress = new Uri (coreServiceUrl + operation);

      ExternalAuthorization nodeAccess = new ExternalAuthorization {
        Authorization = pwd
      };

      StringContent httpContent = new StringContent (DataBrowserJsonSerializer.SerializeObject (nodeAccess, true), System.Text.Encoding.UTF8, "application/json");

      string response;

      try {
        // Sent as a PUT with the bearer token in the header and the password in the body.
        response = HttpUtils.SendRequest (requestAddress, HttpMethod.Put, token, httpContent, AuthType.Bearer, userLang);
      }
      catch (Exception e) {
        logger.LogError ($"Exception while connecting to Url : {coreServiceUrl}{operation} : {HttpUtils.GetExceptionMessage(e)}");
        return null;
      }
      finally {
        httpContent.Dispose ();
      }

      return response;
    }


    /// <summary>
    /// Logged users.
    /// </summary>
    public static string LoggedUsers (string coreServiceUrl, string pwd, ILogger logger) {
      // The LoggedUsers/ path takes no node or user. The query is posted with the password only
      // and no user language.
      string operation = ServiceOperations.LoggedUsers;
      coreServiceUrl = HttpUtils.FixServiceUrl(coreServiceUrl);

      Uri requestAddress = new Uri (coreServiceUrl + operation);

      ExternalAuthorization nodePass = new ExternalAuthorization {
        Authorization = pwd
      };

      StringContent httpContent = new StringContent (DataBrowserJsonSerializer.SerializeObject (nodePass, true), System.Text.Encoding.UTF8, "application/json");

      string response;

      try {
        response = HttpUtils.SendRequest (requestAddress, HttpMethod.Post, null, httpContent, AuthType.None, null);
      }
      catch (Exception e) {
        logger.LogError ($"Exception while connecting to Url : {coreServiceUrl}{operation} : {HttpUtils.GetExceptionMessage(e)}");
        return null;
      }
      finally {
        // Disposed on the success path and the exception path alike.
        httpContent.Dispose ();
      }

      return response;
    }
  }
}
