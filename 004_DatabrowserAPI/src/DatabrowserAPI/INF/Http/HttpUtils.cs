/*
 * Sends HTTP requests synchronously and turns error replies into typed exceptions. SendRequest
 * builds a fresh client through CreateHttpClient, adds the auth and language headers, and blocks
 * on the call. On success it returns the body. On failure it takes a message from a JSON error
 * body via ReadJsonContent, falls back to ReadXmlContent, and maps the status code to an
 * exception. GetExceptionMessage later formats those exceptions as prefixed text.
 */
using System;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Xml.Linq;
using DatabrowserAPI.INF.Domain.Constants;
using Newtonsoft.Json;

namespace DatabrowserAPI.INF.Http;

public static class HttpUtils
{
    /// <summary>
    /// The timeout comes from HttpConstants.RequestTimeOutMinutes, five minutes by default, instead
    /// of HttpClient's default of 100 seconds.
    /// </summary>
    public static HttpClient CreateHttpClient(HttpClientHandler httpClientHandler = null)
    {
        HttpClient httpClient = httpClientHandler != null ? new HttpClient(httpClientHandler) : new HttpClient();
        //prevent from timeout exception
        httpClient.Timeout = TimeSpan.FromMinutes(HttpConstants.RequestTimeOutMinutes);
        return httpClient;
    }

    public static string SendRequest(Uri requestUri, HttpMethod method, string token, object payload
        , AuthType authType, string userLang)
    {
        HttpClient client = CreateHttpClient();
        client.BaseAddress = requestUri;
        // The scheme is the AuthType value's name as text. A blank or whitespace-only token sends
        // no Authorization header, and a missing language falls back to EN.
        if (!string.IsNullOrWhiteSpace(token))
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue($"{authType}", token);

        if (string.IsNullOrWhiteSpace(userLang))
            userLang = "EN";

        client.DefaultRequestHeaders.Add("UserLang", userLang);

        HttpResponseMessage response = null;
        try
        {
            // POST and PUT cast the payload to HttpContent. Each .Result blocks the calling thread
            // until the reply arrives.
            if (method == HttpMethod.Post)
                response = client.PostAsync(requestUri, (HttpContent)payload).Result;
            else if (method == HttpMethod.Get)
                response = client.GetAsync(requestUri).Result;
            else if (method == HttpMethod.Put)
                response = client.PutAsync(requestUri, (HttpContent)payload).Result;
            else if (method == HttpMethod.Delete)
                response = client.DeleteAsync(requestUri).Result;
        }
        catch (Exception e)
        {
            throw new GenericRequestException("Send Request : " + e.Message);
        }
        finally
        {
            // The finally block disposes the client whether or not the send threw. Because these
            // calls buffer the body before completing by default, the content can still be read
            // below.
            client.Dispose();
        }

        var json = response.Content.ReadAsStringAsync().Result;
        if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.PartialContent)
            return json;

        // The JSON reader runs first. XML parsing is tried only when the body did not yield a JSON
        // error object.
        string message = ReadJsonContent(json);
        if (message == null)
            message = ReadXmlContent(json);

        switch (response.StatusCode)
        {
            case HttpStatusCode.NotFound:
                throw new NotFoundException(message);
            case HttpStatusCode.Unauthorized:
                throw new AuthenticationException("UNAUTHORIZED");
            case HttpStatusCode.Forbidden:
                throw new AuthenticationException("FORBIDDEN");
            case HttpStatusCode.MethodNotAllowed:
                throw new MethodNotAllowedException(message);
            case HttpStatusCode.InternalServerError:
                throw new InternalServerErrorException(message);
            case HttpStatusCode.Conflict:
                throw new ConflictException(message);
            default:
                // Any other status uses its enum name. For example, a 400 reply whose JSON says
                // "bad id" gives "Send Request : BadRequest: - bad id".
                throw new GenericRequestException($"Send Request : {response.StatusCode}:{message}");
        }
    }

    public static string FixServiceUrl(string coreServiceUrl)
    {
        // Trailing backslashes are trimmed first, then trailing slashes, and one slash is
        // appended, so "svc//" becomes "svc/".
        coreServiceUrl = coreServiceUrl.TrimEnd('\\').TrimEnd('/');
        coreServiceUrl += @"/";
        return coreServiceUrl;
    }

    public static string ReadJsonContent(string jsonXml)
    {
        string error = null;

        ErrorMessage errorObj;
        try
        {
            errorObj = JsonConvert.DeserializeObject<ErrorMessage>(jsonXml);
        }
        catch
        {
            return null;
        }

        if (errorObj != null)
        {
            // The first Message entry is used if present; otherwise ExceptionMessage, or empty
            // text. The result then gets a " - " prefix, so ["Not found"] becomes " - Not found".
            error = errorObj.Message != null ?
                errorObj.Message[0] :
                errorObj.ExceptionMessage ?? "";

            error = " - " + error;
        }

        return error;
    }

    public static string ReadXmlContent(string xmlMsg)
    {
        try
        {
            XDocument xDoc = XDocument.Parse(xmlMsg);
            return xDoc.Root.Value;
        }
        catch
        {
            return null;
        }
    }


    public static string GetExceptionMessage(Exception e)
    {
        // The checks use "is", so a subclass of one of these exceptions also gets that prefix;
        // anything else is prefixed "Exception : ".
        if (e is NotFoundException)
            return "Not Found : " + e.Message;
        if (e is AuthenticationException)
            return "Authentication Error : " + e.Message;
        if (e is MethodNotAllowedException)
            return "Method not allowed : " + e.Message;
        if (e is InternalServerErrorException)
            return "Internal Server Error : " + e.Message;
        if (e is ConflictException)
            return "Conflict : " + e.Message;

        return "Exception : " + e.Message;
    }
}

/// <summary>
/// Shape that ReadJsonContent expects for a JSON error body: a message array and an exception
/// message.
/// </summary>
public class ErrorMessage
{
    public string[] Message { get; set; }
    public string ExceptionMessage { get; set; }
}
