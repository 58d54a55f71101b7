/*
 * A redeemable gift: its point cost, type codes, display strings and an FFImageLoading data-URL
 * image source.
 */
namespace BelveVel.Models
{
    public class Gift
    {
        public int id { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public int Point { get; set; }
        public int GiftType { get; set; }
        public int ProductType { get; set; }
        public string PointStr { get; set; }
        public string Image { get; set; }
        public string ExpireDate { get; set; }
        public string Message { get; set; }
        public int HasProduct { get; set; }

        /// <summary>
        /// A ready-to-bind image source kept next to the raw Image string.
        /// </summary>
        public FFImageLoading.Forms.DataUrlImageSource ImageSource { get; set; }

    }
}
