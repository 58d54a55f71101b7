/*
 * Payment mode entry tied to a payment type by payment_type_id; key exposes the code as a number.
 */
namespace BelveVel.Models
{
    public class AppPaymentMode
    {
        public int id { get; set; }
        public string code { get; set; }
        public string value { get; set; }
        public int country_id { get; set; }
        public bool enable { get; set; }
        public string memo { get; set; }
        public int payment_type_id { get; set; }
        /// <summary>
        /// Gives 0 whenever code does not parse as an int, so a genuine code "0" and an invalid
        /// code look the same.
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
    }
}
