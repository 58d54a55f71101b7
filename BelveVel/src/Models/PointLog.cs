/*
 * One point-history row; Date, Log and Point are all plain strings, not parsed values.
 */
namespace BelveVel.Models
{
    public class PointLog
    {
        public PointLog()
        {
        }

        public string Date { get; set; }
        public string Log { get; set; }
        public string Point { get; set; }
    }
}
