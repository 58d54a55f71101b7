/*
 * Describes one menu tile: name, colors, background image, icon and description, optional badge
 * and item count, target page, sort order, country and type. Badge and ItemCount are nullable, so
 * "absent" stays distinct from zero.
 */
using System;

namespace BelveVel.Models
{
    public class MenuIcon
    {
        public int id { get; set; }
        public string Name { get; set; }
        public string BackgroundColor { get; set; }
        public string BackgroundImage { get; set; }
        public string Icon { get; set; }
        public string Description { get; set; }
        public int? Badge { get; set; }
        public int? ItemCount { get; set; }
        public string ItemLine { get; set; }
        public string Page { get; set; }
        public string Image { get; set; }
        public int Sort { get; set; }
        public int CountryId { get; set; }
        public int Type { get; set; }
    }

}
