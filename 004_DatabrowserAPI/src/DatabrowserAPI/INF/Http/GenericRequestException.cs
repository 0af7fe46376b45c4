/*
 * Exception for request failures that have no more specific type. SendRequest throws it for
 * transport errors and for HTTP status codes it does not map.
 */
namespace DatabrowserAPI.INF.Http;

using System;

[Serializable]
public class GenericRequestException : Exception
{
    public GenericRequestException() { }

    public GenericRequestException(string message)
        : base(message)
    {
    }

    public GenericRequestException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
