namespace BelveVel.Models
{
   /// <summary>
   /// One capture area for a camera preview, looked up by type and version.
   /// </summary>
   public class AppCameraCapture
    {
        public int id { get; set; }
        /// <summary>
        /// Matched by substring in AppData.GetCameraCapture, so one entry can cover several
        /// versions.
        /// </summary>
        public string version { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public double height { get; set; }
        public double width { get; set; }
        public int type { get; set; }
    }
}
