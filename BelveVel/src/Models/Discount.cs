using System;

namespace BelveVel.Models
{
    public class Discount
    {
        /// <summary>
        /// 優惠ID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 優惠碼
        /// </summary>
        public string discount_code { get; set; }

        /// <summary>
        /// 優惠券到期日
        /// </summary>
        public string expire_date { get; set; }

        /// <summary>
        /// 金額
        /// </summary>
        public int price { get; set; }

        /// <summary>
        /// 付款方式
        /// </summary>
        public int payment_type { get; set; }

        /// <summary>
        /// 付款方式
        /// </summary>
        public int payment_group { get; set; }

        /// <summary>
        /// 金額文字顯示
        /// </summary>
        public string price_str
        {
            get
            {
                // Plain "$" plus the integer, with no thousands separator. For example, 50 gives
                // "$50" and 1500 gives "$1500".
                return $"${price}";
            }
        }

        /// <summary>
        /// 使用狀態 0.未使用 1.使用中 -1.已過期
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 是否可用(app端判斷是否過期)
        /// </summary>
        public bool is_enabled { get; set; }

        /// <summary>
        /// 說明文字
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// 優惠卷圖
        /// </summary>
        public string image { get; set; }

        /// <summary>
        /// 是否過期
        /// </summary>
        public bool isEpired
        {
            get
            {
                // Status -1 counts as expired even when expire_date lies in the future. The stored
                // is_enabled flag is not read here.
                if (status == -1)
                {
                    return true;
                }
                else if (!string.IsNullOrEmpty(expire_date))
                {
                    DateTime d1;
                    // An empty or unparsable expire_date never counts as expired. Parsing uses the
                    // current culture.
                    if (DateTime.TryParse(expire_date, out d1))
                    {
                        var dt1 = d1.Date;
                        var tw = DateTime.UtcNow;
                        // Compares whole dates against the UTC+8 calendar day. A coupon dated day
                        // D stays valid through all of day D in UTC+8 and expires from the next
                        // day.
                        tw = tw.AddHours(8);
                        var dt2 = tw.Date;
                        if (dt1 < dt2)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Image Source
        /// </summary>
        public FFImageLoading.Forms.DataUrlImageSource ImageSource { get; set; }
    }
}
