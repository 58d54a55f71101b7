/*
 * First tier under a payment type: each entry carries its own list of second-tier AppPaymentLevel2
 * options, and key turns the string code into a number.
 */
using System.Collections.Generic;

namespace BelveVel.Models
{
    public class AppPaymentLevel1
    {
        public int id { get; set; }
        public string code { get; set; }
        public string value { get; set; }
        public int country_id { get; set; }
        public bool enable { get; set; }
        public string memo { get; set; }
        public int payment_type_id { get; set; }

        /// <summary>
        /// Example: code "12" gives 12; null, "" or "A1" gives 0.
        /// </summary>
        public int key {
            get
            {
                int i = 0;
                if (int.TryParse(code, out i))
                    return i;
                return 0;
            }
        }

        /// <summary>
        /// Starts as an empty list, so an entry whose JSON has no children is never left null.
        /// </summary>
        public List<AppPaymentLevel2> app_payment_level2 { get; set; } = new List<AppPaymentLevel2>();
    }
}
