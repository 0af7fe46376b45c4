namespace DatabrowserAPI.INF.Http;

using System;

/// <summary>
/// Raised when a remote service answers HTTP 409.
/// </summary>
[Serializable]
public class ConflictException : Exception
{
    public ConflictException() { }

    public ConflictException(string message)
        : base(message)
    {
    }

    public ConflictException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
