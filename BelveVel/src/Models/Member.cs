/*
 * Carries a member's profile and registration data. It holds names, ARC and passport identifiers,
 * credentials and phone numbers, and the ARC expiry both as a DateTime and as a string.
 * Identity-document, signature and screenshot images appear both as raw bytes and as URLs, next to
 * device, push and version fields. It is a plain property bag with no logic, so nothing here
 * decides which fields are filled together.
 */
using BelveVel.Service;
using System;

namespace BelveVel.Models
{
    public class Member
    {
        public int id { get; set; }
        public string MemberName { get; set; }
        public string FirstName { get; set; }
        public string MidName { get; set; }
        public string LastName { get; set; }
        public string ArcNo { get; set; }
        public string Password { get; set; }
        public string Password2 { get; set; }
        public string Phone { get; set; }


        /// <summary>
        /// Nothing in this class keeps ArcExpire and ArcExpireString in step; each must be set on
        /// its own.
        /// </summary>
        public DateTime ArcExpire { get; set; }
        public string ArcExpireString { get; set; }

        public DateTime BirthDay { get; set; }
        /// <summary>
        /// Raw image bytes; the URL properties further down are separate and not derived from these
        /// arrays.
        /// </summary>
        public byte[] ARCFrontImage { get; set; }
        public byte[] ARCBackImage { get; set; }
        public byte[] ARCAndPeopleImage { get; set; }
        public byte[] SignImage { get; set; }


        public byte[] PassportFrontImage { get; set; }
        public byte[] PassportAndPeopleImage { get; set; }

        public int Status { get; set; }
        public int Lang { get; set; }
        public string InviteCode { get; set; }


        public string DeviceToken { get; set; }
        public string DeviceID { get; set; }
        public string PushToken { get; set; }

        public string ARCFrontImageUrl { get; set; }
        public string ARCBackImageUrl { get; set; }
        public string ARCAndPeopleImageUrl { get; set; }
        public string SignImageUrl { get; set; }
        public string Passport { get; set; }
        /// <summary>
        /// Nullable here, unlike the int country_id on Document, so a missing country stays
        /// distinct from zero.
        /// </summary>
        public int? country_id { get; set; }
        public string Version { get; set; }
        public string Hash { get; set; }
        public string NewPhone { get; set; }
        public string build { get; set; }
        public string manufacturer { get; set; }
        public string device { get; set; }
        public string deviceName { get; set; }
        public string deviceType { get; set; }
        public string deviceVersion { get; set; }
        public int MemberVersion { get; set; }
        public int PushEnableStatus { get; set; }
        public int FromScan { get; set; }
        /// <summary>
        /// Separate URL fields from the ARC image URLs above; no code here links the two sets.
        /// </summary>
        public string AndroidFrontImageUrl { get; set; }
        public string AndroidBackImageUrl { get; set; }
        public string AndroidAndPeopleImageUrl { get; set; }
        public int IsAdmin { get; set; }
        /// <summary>
        /// Screenshot bytes and ScreenshotUrl are independent properties with no conversion between
        /// them.
        /// </summary>
        public byte[] Screenshot { get; set; }
        public string ScreenshotUrl { get; set; }
        public string ReferrerUrl { get; set; }

    }
}
