namespace DatabrowserAPI.INF.Http;

using System;

/// <summary>
/// Raised when a remote service answers HTTP 404.
/// </summary>
[Serializable]
public class NotFoundException : Exception
{
    public NotFoundException() { }

    public NotFoundException(string message)
        : base(message)
    {
    }

    public NotFoundException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
