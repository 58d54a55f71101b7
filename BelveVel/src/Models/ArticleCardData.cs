/*
 * Plain display record holding an icon, a value and a description string.
 */
namespace BelveVel.Models
{
    public class ArticleCardData
    {
        public string Icon { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
    }
}
