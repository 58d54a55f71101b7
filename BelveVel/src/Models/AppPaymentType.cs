/*
 * Top of the payment option tree: a payment type holds lists of first-tier options and payment
 * modes. It exposes its code as a number, and it is flagged by a test on its memo text.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BelveVel.Models
{
    public class AppPaymentType
    {
        public int group { get; set; }
        public int id { get; set; }
        public string code { get; set; }
        public string value { get; set; }
        public int country_id { get; set; }
        public bool enable { get; set; }
        public string memo { get; set; }
        public string alert { get; set; }
        /// <summary>
        /// Numeric view of code; "3" gives 3, while null or non-numeric text gives 0.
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
        /// Only memo is inspected; code and value play no part in this flag.
        /// </summary>
        public bool isIremit
        {
            get
            {
                // Case-insensitive substring test, so "iRemit Bank" gives true. A null memo
                // gives false.
                if (memo != null && memo.ToLower().Contains("iremit"))
                    return true;
                return false;

            }
        }

        /// <summary>
        /// Both child lists start empty, so code that walks the tree need not check them for null.
        /// </summary>
        public List<AppPaymentLevel1> app_payment_level1 { get; set; } = new List<AppPaymentLevel1>();

        public List<AppPaymentMode> app_payment_mode { get; set; } = new List<AppPaymentMode>();

    }


}
