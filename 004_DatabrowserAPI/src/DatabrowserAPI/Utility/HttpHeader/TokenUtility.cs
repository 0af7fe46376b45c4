using Microsoft.AspNetCore.Http;

namespace DatabrowserAPI.Utility.HttpHeader;

/// <summary>
/// Reads the bearer token of a request.
/// </summary>
public static class TokenUtility
{
    /// <summary>
    /// The token of an "Authorization: Bearer ..." header, else null.
    /// </summary>
    public static string GetBearerTokenFromRequestHeader(IHeaderDictionary headerDictionary)
    {
        string authorization = headerDictionary?["Authorization"].ToString();
        if (string.IsNullOrWhiteSpace(authorization) || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return null;

        string token = authorization.Substring("Bearer ".Length).Trim();
        return token.Length > 0 ? token : null;
    }
}
