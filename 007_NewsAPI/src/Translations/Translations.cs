/*
 * Maps a news type key to its display label in Italian or English. Other languages fall back to
 * English, and unknown types fall back to the key itself.
 */
namespace News.API.Translations
{
   public static  class Translations
   {
        private static readonly Dictionary<string, string> NewsTypeIT = new ()
        {
            { "data-updates", "Aggiornamenti Dati" },
            { "new-functionality", "Nuova funzionalità" },
            { "new-atlantes", "Nuovo atlante" },
            { "event", "Evento" },
        };

        private static readonly Dictionary<string, string> NewsTypeEN = new ()
        {
            { "data-updates", "Data updates" },
            { "new-functionality", "New functionality" },
            { "new-atlantes", "New atlantes" },
            { "event", "Event" },
        };

        private static readonly Dictionary<string, Dictionary<string, string>> NewsTypeTranslation = new ()
        {
            {"it", NewsTypeIT},
            {"en", NewsTypeEN},
        };

        public static string GetTranslatedNewsType(string newsType, string lang)
        {
            string defaultLang = "en";

            // Lookups ignore case because both inputs are lowered first. ("Event", "IT") gives
            // "Evento", ("event", "fr") gives "Event", and ("other", "it") returns "other"
            // unchanged; null arguments throw.
            lang = lang.ToLowerInvariant();
             if (!NewsTypeTranslation.TryGetValue(lang, out Dictionary<string, string> newsTypes))
                 newsTypes = NewsTypeTranslation[defaultLang];
             if (!newsTypes.TryGetValue(newsType.ToLowerInvariant(), out string translation))
                 return newsType;
            return translation;
        }
   }
}
