/*
 * Holds one news item: title, subtitle, body, type, publication date, an optional start and end
 * date, and flags for visibility and stickiness.
 */
namespace News.API.Model
{
    using System;

    public class NewsEntity
    
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public DateTime NewsDate { get; set; }
        public string Body { get; set; }
        public string NewsType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool Visible { get; set; }
        public bool Sticky { get; set; }
    }
}
