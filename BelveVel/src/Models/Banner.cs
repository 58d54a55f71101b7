namespace BelveVel.Models
{
    /// <summary>
    /// Pairs an image address with an action address. Either may be null.
    /// </summary>
    public class Banner
    {
		/// <summary>
		/// Url位置
		/// </summary>
		public string ActionUrl { get; set; }

		/// <summary>
		/// ImageUrl
		/// </summary>
		public string ImageUrl { get; set; }
    }
}
