/*
 * Mutable user profile that UserProfileRepository stores in the cache. SignUpDate is nullable, and
 * the repository's migration fills it in when it is missing.
 */
using System;

namespace BrasaBex.Models
{
    public class UserProfile
    {
        public string Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string ZipCode { get; set; }
        public string Bin { get; set; }
        public string RegionCode { get; set; }
        public DateTime? SignUpDate { get; set; }
    }
}
