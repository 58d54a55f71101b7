/*
 * An inbox message with title, content, type codes, link, status, read flag and an optional
 * PromoId; CreateDate is kept as a string, not a DateTime.
 */
using System;

namespace BelveVel.Models
{

    public class Message
    {
        public int id { get; set; }
        public string Title { get; set; }
        public string CreateDate { get; set; }
        public string Content { get; set; }
        public int MsgType { get; set; }
        public string Type { get; set; }
        public string Url { get; set; }
        public int Status { get; set; }
        public bool IsRead { get; set; }
        public int? PromoId { get; set; }
    }
}
