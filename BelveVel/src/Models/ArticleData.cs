/*
 * Display record for an article card, holding its text and image fields plus a string-parameter
 * command that a view can bind to.
 */
using Prism.Commands;
using Newtonsoft.Json;
using Prism.Services;
using Xamarin.Forms;

namespace BelveVel.Models
{
    public class ArticleData
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Body { get; set; }
        public string Section { get; set; }
        public string Author { get; set; }
        public string Avatar { get; set; }
        public string BackgroundImage { get; set; }
        public string ActionUrl { get; set; }

        public string Quote { get; set; }
        public string QuoteAuthor { get; set; }
        public string When { get; set; }
        public string Followers { get; set; }
        public string Likes { get; set; }
        /// <summary>
        /// DelegateCommand&lt;string&gt; receives a string argument when executed; it is null until
        /// a caller assigns it.
        /// </summary>
        public DelegateCommand<string> TapCommand { get; set; }
        public string remark { get; set; }
    }
}
