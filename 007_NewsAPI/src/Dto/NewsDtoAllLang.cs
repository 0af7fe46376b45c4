/*
 * Holds a news item with its title, subtitle and body as dictionaries keyed by language, and
 * converts between it and NewsEntity, which stores each of those three fields as one JSON string.
 * ConvertFromEntity parses those strings into dictionaries and ConvertToEntity serializes them
 * back, copying every other field unchanged.
 */
using DatabrowserAPI.AC.Serialization;
using News.API.Model;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace News.API.Dto
{
    public class NewsDtoAllLang
    {
        public int Id { get; set; }
        public Dictionary<string, string> Title { get; set; }
        public Dictionary<string, string> SubTitle { get; set; }
        public DateTime NewsDate { get; set; }
        public Dictionary<string, string> Body { get; set; }
        public string NewsType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool Visible { get; set; }
        public bool Sticky { get; set; }

        /// <summary>
        /// Node ids for the item. Neither conversion below reads or sets this list.
        /// </summary>
        public List<int> Nodes { get; set; }

        /// <summary>
        /// Each of Title, SubTitle and Body is parsed from its JSON string into a dictionary, and
        /// the remaining fields are copied as they are. For example, a stored
        /// {"en":"Hello","it":"Ciao"} becomes a two-entry dictionary.
        /// </summary>
        public static NewsDtoAllLang ConvertFromEntity(NewsEntity news)
        {
            var dtoAllLang = new NewsDtoAllLang
            {
                Id = news.Id,
                Title = DataBrowserJsonSerializer.DeserializeObject<Dictionary<string, string>>(news.Title, false),
                SubTitle = DataBrowserJsonSerializer.DeserializeObject<Dictionary<string, string>>(news.SubTitle, false),
                NewsDate = news.NewsDate,
                Body = DataBrowserJsonSerializer.DeserializeObject<Dictionary<string, string>>(news.Body, false),
                NewsType = news.NewsType,
                StartDate = news.StartDate,
                EndDate = news.EndDate,
                Visible = news.Visible,
                Sticky = news.Sticky
            };

            return dtoAllLang;
        }

        /// <summary>
        /// Serializes the three dictionaries into JSON strings for the entity's text columns and
        /// copies the other fields, Id included. Nodes has no place in the entity built here.
        /// </summary>
        public static NewsEntity ConvertToEntity(NewsDtoAllLang newsDtoAllLang)
        {
            var newsEntity = new NewsEntity
            {
                Id = newsDtoAllLang.Id,
                Title = DataBrowserJsonSerializer.SerializeObject(newsDtoAllLang.Title, true),
                SubTitle = DataBrowserJsonSerializer.SerializeObject(newsDtoAllLang.SubTitle, true),
                NewsDate = newsDtoAllLang.NewsDate,
                Body = DataBrowserJsonSerializer.SerializeObject(newsDtoAllLang.Body, true),
                NewsType = newsDtoAllLang.NewsType,
                StartDate = newsDtoAllLang.StartDate,
                EndDate = newsDtoAllLang.EndDate,
                Visible = newsDtoAllLang.Visible,
                Sticky = newsDtoAllLang.Sticky
            };

            return newsEntity;
        }
    }
}
