/*
 * One chat entry of a customer-service case, linked by doc_no and doc_id. send_time_format renders
 * send_time as year-month-day with 24-hour time and seconds, and p_id is derived from id.
 */
using System;

namespace BelveVel.Models
{
    public class MessageLog
    {
        public int id { get; set; }
        public string message { get; set; }
        public DateTime send_time { get; set; }
        public string send_name { get; set; }
        public string doc_no { get; set; }
        public int doc_id { get; set; }
        public string send_type { get; set; }
        public string send_identity { get; set; }
        public string image_url { get; set; }
        public string send_time_format { get { return send_time.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public int? owner_id { get; set; }
        public bool? have_read { get; set; }
        public int? sys_msg_q { get; set; }

        public string p_id
        {
            get
            {
                // For id 42 this yields "42p".
                return string.Format($"{id}p");
            }
        }

    }
}
