/*
 * Fetches dataflow data and codelists from the core service using the caller's bearer token and
 * language. Data requests POST the filter criteria as JSON, while codelist requests GET a path
 * built from a plus-separated key. Both return the raw response string, or null after logging when
 * sending throws.
 */
using System;
using System.Net.Http;
using DatabrowserAPI.INF.Http;
using DatabrowserAPI.INF.Domain.Models;
using Microsoft.Extensions.Logging;

using DatabrowserAPI.AC.Serialization;
using Databrowser.API.INF.Domain.Constants;
using Databrowser.API.INF.Domain.Utils;

namespace Databrowser.API.INF.CoreService {
  public class DataOperations {

    /// <summary>
    /// Make the data request of the specified dataflow.
    /// </summary>
    public static string GetDataflowData (string coreServiceUrl, int nodeId, string datasetId, System.Collections.Generic.List<FilterCriteria> dataCriterias, string token, string userLang, ILogger logger) {

      // Request URL
      string operation = ServiceOperations.DataflowData (nodeId, datasetId);

      // Fix url slash
      coreServiceUrl = HttpUtils.FixServiceUrl (coreServiceUrl);

      // Request address
      Uri requestAddress = new Uri (coreServiceUrl + operation);

      // Create request Content from filters provided
      StringContent httpContent = new StringContent (DataBrowserJsonSerializer.SerializeObject (dataCriterias, true), System.Text.Encoding.UTF8, "application/json");
      // The empty initial value is never returned: either the send assigns a response or the catch
      // returns null.
      string response = "";

      try {
        // For nodeId 2 and datasetId "DS" this posts to Nodes/2/Datasets/DS/Data/.
        response = HttpUtils.SendRequest (requestAddress, HttpMethod.Post, token, httpContent, AuthType.Bearer, userLang);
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
    /// Request the codelist.
    /// </summary>
    public static string GetCodelist (string coreServiceUrl, string nodeId, string codelistId, string token, string userLang, ILogger logger) {

      // Model
      string[] codelist = ParserUtils.KeyFromModel (codelistId);

      // Request URL
      string operation = ServiceOperations.Codelist (nodeId, codelist[0], codelist[1], codelist[2]);

      // Fix url slash
      coreServiceUrl = HttpUtils.FixServiceUrl (coreServiceUrl);

      // Request address
      Uri requestAddress = new Uri (coreServiceUrl + operation);

      // The key "CL+AG+1.0" splits into id CL, agency AG and version 1.0, giving
      // Nodes/{nodeId}/Codelist/CL/AG/1.0/. Parts after the third are ignored. A key with fewer
      // than three parts throws IndexOutOfRangeException before the try block, so the exception
      // reaches the caller instead of becoming null.
      string response;

      try {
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
