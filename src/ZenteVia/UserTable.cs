/*
 * Holds one user's profile as a data entity. String fields default to Resources.Empty, alongside
 * an Updated flag and an entry date. The presence checks test one field each, some adding a
 * minimum length or a StringHelpers pattern. RegistrationDone combines several of them, and
 * GetFieldMap exposes the same fields keyed by resource names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Controls;
using ZenteVia.Properties;

namespace ZenteVia
{
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    class UserTable
    {
        public int Id { get; set; }
        public int Updated { get; set; }

        public long EntryDate { get; set; }


        /// <summary>
        /// A new dictionary is built on each call, so editing it does not change the user.
        /// </summary>
        public Dictionary<string, string> GetFieldMap()
        {
            return new Dictionary<string, string>() {
                {Resources.Name, Name},
                {Resources.Phone, Phone},
                {Resources.Country, Country},
                {Resources.State, State},
                {Resources.Email, Email},
                {Resources.Photo, Photo},
                {Resources.Regno, Regno},
                {Resources.SubjectCombo, SubjectCombo},
                {Resources.School, School},
                {Resources.Username, Username}
            };
        }

        public string DisplayName()
        {
            // A set username wins over the name.
            if (IsUsernameSet()) return Username;

            return Name;
        }

        public bool IsUsernameSet()
        {
            return !string.IsNullOrEmpty(Username);
        }

        public bool IsVerified()
        {
            return !string.IsNullOrEmpty(Hash);
        }

        public bool IsUpdated()
        {
            // Requires both a non-empty Hash and Updated exactly 1.
            return IsVerified() && Updated == 1;
        }

        public bool IsNameSet()
        {
            // Requires at least two characters; Regno needs six and School two.
            return !string.IsNullOrEmpty(Name) && Name.Length > 1;
        }

        public bool IsEmailSet()
        {
            return !string.IsNullOrEmpty(Email) && StringHelpers.IsWholeMatchTwo(Email);
        }

        public bool IsCountrySet()
        {
            return !string.IsNullOrEmpty(Country);
        }

        public bool IsStateSet()
        {
            return !string.IsNullOrEmpty(State);
        }

        public bool IsPhoneSet()
        {
            return !string.IsNullOrEmpty(Phone) && StringHelpers.IsWholeMatchOne(Phone);
        }

        public bool IsRegNoSet()
        {
            return !string.IsNullOrEmpty(Regno) && Regno.Length >= 6;
        }
        public bool IsSubjectComboSet()
        {
            return !string.IsNullOrEmpty(SubjectCombo) && SubjectCombo.Length > 1;
        }

        public bool IsSchoolSet()
        {
            return !string.IsNullOrEmpty(School) && School.Length >= 2;
        }

        public bool IsPhotoSet()
        {
            return !string.IsNullOrEmpty(Photo);
        }

        /// <summary>
        /// Splitting on commas does no trimming: "MATH,BIO" gives two entries, and "MATH, BIO"
        /// keeps a leading space on BIO. A combo of one character or less gives an empty list.
        /// </summary>
        public List<string> GetSubjects()
        {
            List<string> list = new List<string>();
            if (!IsSubjectComboSet())
                return list;
            list = SubjectCombo.Split(',').ToList();
            return list;
        }

        public bool RegistrationDone()
        {
            // State is required only when IsUserNigerian holds.
            return IsNameSet() && IsEmailSet() && IsCountrySet() && (!IsUserNigerian() || IsStateSet());
        }

        public bool IsUserNigerian()
        {
            // An empty country counts as Nigerian. The match is case-insensitive because both
            // sides are lower-cased.
            return !IsCountrySet() || Country.ToLower().Equals(Resources.Nigeria.ToLower());
        }

        public bool IsUserGhanaian()
        {
            return IsCountrySet() && Country.ToLower().Equals(Resources.Ghana.ToLower());
        }

        public string Hash { get; set; } = Resources.Empty;
        public string Username { get; set; } = Resources.Empty;
        public string Email { get; set; } = Resources.Empty;
        public string Name { get; set; } = Resources.Empty;
        public string Phone { get; set; } = Resources.Empty;
        public string Country { get; set; } = Resources.Empty;
        public string State { get; set; } = Resources.Empty;
        public string Photo { get; set; } = Resources.Empty;
        public string Regno { get; set; } = Resources.Empty;
        public string SubjectCombo { get; set; } = Resources.Empty;
        public string School { get; set; } = Resources.Empty;
    }
}
