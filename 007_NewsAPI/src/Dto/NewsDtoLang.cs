/*
 * Flattens a stored news item to a single language. The class extends NewsEntity, so Title,
 * SubTitle and Body are plain strings. ConvertFromEntity fills each of them by parsing the
 * entity's JSON dictionary and taking the entry GetTranslateItem picks for lang.
 */
using DatabrowserAPI.AC.Serialization;
using DataBrowserAPI.AC.Utility.Helpers.ExtMethod;
using News.API.Model;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace News.API.Dto
{
    public class NewsDtoLang : NewsEntity
    {
        /// <summary>
        /// Node ids for the item. ConvertFromEntity leaves this list unset.
        /// </summary>
        public List<int> Nodes { get; set; }

        public static NewsDtoLang ConvertFromEntity(NewsEntity news, string lang)
        {
            var dtoLang = new NewsDtoLang
            {
                Id = news.Id,
                Title = DataBrowserJsonSerializer.DeserializeObject<Dictionary<string, string>>(news.Title, false)?.GetTranslateItem(lang),
                SubTitle = DataBrowserJsonSerializer.DeserializeObject<Dictionary<string, string>>(news.SubTitle, false).GetTranslateItem(lang),
                NewsDate = news.NewsDate,
                Body = DataBrowserJsonSerializer.DeserializeObject<Dictionary<string, string>>(news.Body, false).GetTranslateItem(lang),
                NewsType = news.NewsType,
                StartDate = news.StartDate,
                EndDate = news.EndDate,
                Visible = news.Visible,
                Sticky = news.Sticky
            };

            return dtoLang;
        }
    }
}
