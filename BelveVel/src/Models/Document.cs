/*
 * Holds one customer-service case and its chat messages, and derives display summaries from those
 * messages: a preview of the newest message, the joined text of all non-image messages, and the
 * time the customer last wrote. Each derived property is recomputed from cust_service_message_log
 * on every read, so it follows whatever the collection holds at that moment. The constructor seeds
 * an empty HashSet, so a fresh instance returns the empty results instead of meeting a null
 * collection.
 */
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelveVel.Models
{
    public class Document
    {
        public Document()
        {
            this.cust_service_message_log = new HashSet<MessageLog>();
        }

        public int id { get; set; }
        public int member_id { get; set; }
        public string doc_no { get; set; }
        public int status { get; set; }
        public string owner { get; set; }
        public string memo { get; set; }
        public System.DateTime create_date { get; set; }
        public Nullable<System.DateTime> case_close_date { get; set; }
        public string member_name { get; set; }
        public int country_id { get; set; }
        public Nullable<System.DateTime> process_time { get; set; }
        public Nullable<int> owner_id { get; set; }
        public int user_source { get; set; }
        public string arc_no { get; set; }
        public string phone_no { get; set; }
        public virtual ICollection<MessageLog> cust_service_message_log { get; set; }
        public string imageUrl { get; set; }
        public bool haveNoRead { get; set; }

        public string lastMessage
        {
            get
            {
                if (cust_service_message_log != null && cust_service_message_log.Count > 0)
                {
                    // Picks the message with the latest send_time; among equal times the winner
                    // depends on the collection's enumeration order.
                    var last = cust_service_message_log.OrderByDescending(c => c.send_time)?.FirstOrDefault();
                    if (last != null)
                    {
                        // Image messages show fixed text plus the time instead of their message
                        // body.
                        if (last.send_type == "image")
                        {
                            return $"已傳送圖片  {last.send_time.ToString("MM-dd HH:mm")}";
                        }
                        else if (last.message.Length > 48)
                        {
                            // A 60-character message keeps its first 48 characters, then "..." and
                            // the month-day, 24-hour time stamp.
                            return $"{last.message.Substring(0, 48) }...  {last.send_time.ToString("MM-dd HH:mm")}";
                        }
                        else
                        {
                            return $"{last.message }  {last.send_time.ToString("MM-dd HH:mm")}";
                        }

                    }
                }
                return string.Empty;
            }
        }

        public string AllStringMessage
        {
            get
            {
                if (cust_service_message_log != null && cust_service_message_log.Count > 0)
                {
                    // Messages are joined with no separator, so consecutive texts run together.
                    var last = cust_service_message_log.Where(c => c.send_type != "image").Select(c => c.message).ToList();
                    return string.Join("", last);
                }
                return string.Empty;
            }
        }

        public string sn { get; set; }

        public DateTime? lastCustSendTime
        {
            get
            {
                if (cust_service_message_log != null && cust_service_message_log.Count > 0)
                {
                    // Only entries whose send_identity is "cust" count; the result is null when
                    // none exist.
                    var last = cust_service_message_log.Where(c => c.send_identity == "cust").OrderByDescending(c => c.send_time)?.FirstOrDefault()?.send_time;
                    return last;
                }
                return null;
            }
        }
    }
}
