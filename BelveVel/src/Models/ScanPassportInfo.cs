/*
 * Fields read from a scanned passport; dateOfBirth is nullable, so an absent date stays null
 * instead of defaulting to DateTime.MinValue.
 */
using System;

namespace BelveVel.Models
{
    public class ScanPassportInfo
    {
        public string fullName { get; set; }
        public DateTime? dateOfBirth { get; set; }
        public string passportNo { get; set; }
        public string lastName { get; set; }
        public string firstName { get; set; }
        public string midName { get; set; }
    }
}
