namespace DataBrowserAPI.AC.Utility.Helpers.ExtMethod;

/// <summary>
/// Picks one language out of a dictionary of language code to text.
/// </summary>
public static class TranslateExtensions
{
    /// <summary>
    /// The text in lang; without it (or without a lang) the first text held, or null when none is.
    /// </summary>
    public static string GetTranslateItem(this Dictionary<string, string> translations, string lang)
    {
        if (lang != null && translations.TryGetValue(lang, out string text))
            return text;

        return translations.Values.FirstOrDefault();
    }
}
