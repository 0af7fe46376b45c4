/*
 * Pings the core service's wake operation with an empty POST. Unlike the other operations, it
 * throws GenericRequestException on failure instead of returning null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DatabrowserAPI.INF.Http;
using Databrowser.API.INF.Domain.Constants;

namespace Databrowser.API.INF.CoreService {
  public class WakeOperations {

    /// <summary>
    /// Wake the service.
    /// </summary>
    public static async Task Wake (string coreServiceUrl) {
      string operation = ServiceOperations.Wake;
      coreServiceUrl = HttpUtils.FixServiceUrl (coreServiceUrl);

      Uri requestAddress = new Uri (coreServiceUrl + operation);

      HttpClient httpClient = HttpUtils.CreateHttpClient ();
      httpClient.BaseAddress = requestAddress;

      try {
        // The response status is not inspected, so only transport errors reach the catch. The
        // target comes from the absolute URI passed here.
        await httpClient.PostAsync (requestAddress, null);
        return;
      }
      catch (Exception e) {
        throw new GenericRequestException ("Send Request : " + e.Message);
      }
      finally {
        httpClient.Dispose ();
      }
    }
  }
}
