/*
 * Contract for writing sorted news to a file and returning its path.
 */
using News.API.Dto;

namespace News.API.Export
{
    public interface IExporter
    {
        string Export(List<NewsDtoLang> latestNews, Dictionary<string, string> translations, string lang);
    }
}
