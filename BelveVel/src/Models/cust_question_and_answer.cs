namespace BelveVel.Models
{
    /// <summary>
    /// 客戶專屬問答集資料表 v3
    /// </summary>
    public class cust_question_and_answer
    {
        /// <summary>
        /// 自動編號
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 問題
        /// </summary>
        public string question { get; set; }

        /// <summary>
        /// 國家id
        /// </summary>
        public int country_id { get; set; }
        
        /// <summary>
        /// 解答
        /// </summary>
        public string answer { get; set; }
        
        /// <summary>
        /// 附圖檔名
        /// </summary>
        public string image_url { get; set; }

        /// <summary>
        /// 是否-系統訊息清單
        /// </summary>
        public int sys_msg_q { get; set; }

        /// <summary>
        /// 問題順序(排序)
        /// </summary>
        public int a_seq { get; set; }
    }
}
