using System;

namespace BelveVel.Models
{
    public class DisplayMessage
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// 類型 0.一般Alert 1.Main Page Alert
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 按鈕超連結
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 起始路徑
        /// </summary>
        public string Route { get; set; }

        /// <summary>
        /// 是否提示下次不在出現該畫面
        /// </summary>
        public bool showCheckNextDisplay
        {
            get
            {
                // True only for Type 2, which is not among the types listed above. Types 0 and 1
                // never offer the don't-show-again option.
                if (Type == 2)
                    return true;
                return false;
            }
        }
    }
}
