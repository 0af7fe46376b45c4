using Microsoft.AspNetCore.Http;

namespace DatabrowserAPI.Utility.HttpHeader;

/// <summary>
/// Reads the user language of a request from its UserLang header.
/// </summary>
public static class LanguageUtility
{
    public static string GetUserLanguage(IHeaderDictionary headerDictionary, string defaultLang = null)
    {
        string userLang = headerDictionary?["UserLang"].ToString();
        return string.IsNullOrWhiteSpace(userLang) ? defaultLang : userLang;
    }
}
