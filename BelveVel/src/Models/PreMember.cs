/*
 * Carries a member's name, in full and in parts, birthday, passport number, phone and device
 * details, plus three images held both as raw bytes and as URL strings.
 */
namespace BelveVel.Models
{
    using System;

    public class PreMember
    {
        public int id { get; set; }
        public string MemberName { get; set; }
        public string FirstName { get; set; }
        public string MidName { get; set; }
        public string LastName { get; set; }
        public DateTime BirthDay { get; set; }
        public Byte[] PassportFrontImage { get; set; }
        public Byte[] PassportAndPeopleImage { get; set; }
        public Byte[] SignImage { get; set; }
        public string DeviceID { get; set; }
        public string Passport { get; set; }
        /// <summary>
        /// Nullable, so a record can have no country_id, unlike Lang, which defaults to 0.
        /// </summary>
        public Nullable<int> country_id { get; set; }
        public int Lang { get; set; }
        public string Version { get; set; }
        public string manufacturer { get; set; }
        public string device { get; set; }
        public string deviceName { get; set; }
        public string deviceType { get; set; }
        public string deviceVersion { get; set; }
        public string SignImageUrl { get; set; }
        public string PassportAndPeopleImageUrl { get; set; }
        public string PassportImageUrl { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// A second DateTime separate from BirthDay; both are non-nullable, so unset values hold
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ToTWDate { get; set; }
    }
}
