using System;

namespace BelveVel.Models
{
    /// <summary>
    /// Fields read from a scanned ID card or passport. dateOfIssue, dateOfBirth and dateOfExpiry
    /// are non-nullable, so an unset date reads as DateTime.MinValue rather than null, while
    /// country_id is nullable. authority is text and isValid is a separate bool; neither is derived
    /// from the other.
    /// </summary>
    public class ARCScanInfo
    {
        

        /// <summary>
        /// 國民身分證 or 國民护照
        /// </summary>
        public string type { get; set; }
        
        /// <summary>
        /// 是否合法證件
        /// </summary>
        public string authority { get; set; }
        
        /// <summary>
        /// 身分證號碼 or 護照號碼 or 行存掃描號碼
        /// </summary>
        public string UINo { get; set; }
        
        /// <summary>
        /// 發證日期
        /// </summary>
        public DateTime dateOfIssue { get; set; }

        /// <summary>
        /// 中文姓名
        /// </summary>
        public string chName { get; set; }
        
        /// <summary>
        /// 英文姓名
        /// </summary>
        public string enName { get; set; }

        /// <summary>
        /// 姓
        /// </summary>
        public string firstName { get; set; }

        /// <summary>
        /// 名
        /// </summary>
        public string midName { get; set; }
        
        /// <summary>
        /// 名
        /// </summary>
        public string lastName { get; set; }
        
        /// <summary>
        /// 性別
        /// </summary>
        public string sex { get; set; }
        
        /// <summary>
        /// 出生年月日
        /// </summary>
        public DateTime dateOfBirth { get; set; }
       
        /// <summary>
        /// 國家
        /// </summary>
        public string nationality { get; set; }
        
        /// <summary>
        /// 國家id
        /// </summary>
        public int? country_id { get; set; }
        
        /// <summary>
        /// 有效期限
        /// </summary>
        public DateTime dateOfExpiry { get; set; }

        /// <summary>
        /// 護照號碼
        /// </summary>
        public string passportNo { get; set; }

        /// <summary>
        /// 居留目的
        /// </summary>
        public string purposeOfresidence { get; set; }

        /// <summary>
        /// 居留地址
        /// </summary>
        public string residenceAddress { get; set; }

        /// <summary>
        /// 舊的身份證號碼
        /// </summary>
        public string old_UINo { get; set; }
        
        /// <summary>
        /// 是有效的證件
        /// </summary>
        public bool isValid { get; set; }
    }
}
