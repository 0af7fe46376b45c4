namespace DatabrowserAPI.INF.Http;

using System;

/// <summary>
/// Raised when a remote service answers HTTP 500.
/// </summary>
[Serializable]
public class InternalServerErrorException : Exception
{
    public InternalServerErrorException() { }

    public InternalServerErrorException(string message)
        : base(message)
    {
    }

    public InternalServerErrorException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
