/*
 * Carries one recipient: name whole and split, code, bank, contact and address data, int codes for
 * status, payment, API type and mode, and bool Show flags and an Icon for what to display.
 */
using System;

namespace BelveVel.Models
{
    public class RecipientUser
    {
        /// <summary>
        /// index is a separate value from id; both default to 0 when not set.
        /// </summary>
        public int index { get; set; }
        public int id { get; set; }
        public Nullable<int> OrderId { get; set; }        //去人頭A是用這個來區分是否是查到舊人頭
        public string RecipientName { get; set; }         //進付者姓名
        public int Status { get; set; }
        public int PaymentType { get; set; }
        public string FirstName { get; set; }
        public string MidName { get; set; }              //進付者姓名
        public string LastName { get; set; }              //進付者姓名
        public string RecipientID { get; set; }           //進付者代碼
        public string BankName { get; set; }              //進付者銀行名稱        
        public string BankAccount { get; set; }           //進付者銀行帳號
        public string login_token { get; set; }
        public string ResonItem { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// BankID, like OrderId, is nullable, so a missing bank stays null rather than becoming 0.
        /// </summary>
        public Nullable<int> BankID { get; set; }
        public int ApiType { get; set; }
        public int Mode { get; set; }          //1.匯款al,整合報告 2.轉點淘,旅行社 
        public bool ShowBank { get; set; }
        public bool ShowBankAccount { get; set; }
        public bool ShowUserID { get; set; }
        public string Icon { get; set; }
        public bool ShowIcon { get; set; }

        public string FixName { get; set; }
        public int FixStatus { get; set; }
        public int Version { get; set; }
        public int From { get; set; } 
    }
}
