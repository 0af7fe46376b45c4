/*
 * Exception for HTTP 405 replies. SendRequest throws it with the extracted error message, and
 * GetExceptionMessage adds the prefix "Method not allowed".
 */
namespace DatabrowserAPI.INF.Http;

using System;

[Serializable]
public class MethodNotAllowedException : Exception
{
    public MethodNotAllowedException() { }

    public MethodNotAllowedException(string message)
        : base(message)
    {
    }

    public MethodNotAllowedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
