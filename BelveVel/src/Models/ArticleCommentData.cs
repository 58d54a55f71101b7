/*
 * Display records for a comment thread item and the person who wrote it, linked through From.
 */
using Newtonsoft.Json;
using Prism.Services;

namespace BelveVel.Models
{
    public class ArticleCommentData
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public bool HasAttachment { get; set; }
        public bool IsStared { get; set; }
        public bool IsRead { get; set; }
        public int ThreadCount { get; set; }
        public string When { get; set; }
        public ArticleCommentOwnerData From { get; set; }
    }

    /// <summary>
    /// Holds only the author's name and avatar text, referenced by ArticleCommentData.From.
    /// </summary>
    public class ArticleCommentOwnerData
    {
        public string Name { get; set; }
        public string Avatar { get; set; }
    }
}
