/*
 * Carries the account settings of a user save as nullable values, plus the UserInfo record's
 * fields as a list of FieldTemplateItem entries. SetFieldInformation passes one field value,
 * together with UserInfoFields, to FieldTemplateItem.Set.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace iService.Connector.Model
{
    /// <summary>
    /// Creates a user (empty BusObRecId) or changes one, with the fields of its UserInfo record.
    /// </summary>
    public class UserSaveV2Request
    {
        public string BusObId { get; set; }
        public string BusObPublicId { get; set; }
        public string BusObRecId { get; set; }
        public string DisplayName { get; set; }
        public string LoginId { get; set; }
        public string Password { get; set; }
        public string SecurityGroupId { get; set; }
        public bool? AccountLocked { get; set; }
        public bool? AllCultures { get; set; }
        public bool? LdapRequired { get; set; }
        public string NextPasswordResetDate { get; set; }
        public bool? PasswordNeverExpires { get; set; }
        public bool? UserCannotChangePassword { get; set; }
        public bool? UserMustChangePasswordAtNextLogin { get; set; }
        public List<FieldTemplateItem> UserInfoFields { get; set; }

        /// <summary>
        /// Called from a property or method without a fieldname argument, the compiler fills in
        /// that caller's member name, so a property named after a UserInfo field can store its
        /// value with just the value; forceUpdate is passed on unchanged.
        /// </summary>
        public void SetFieldInformation(string ReadResponse, [CallerMemberName] string fieldname = null, bool forceUpdate = false)
        {
            FieldTemplateItem.Set(UserInfoFields, ReadResponse, fieldname, forceUpdate);
        }
    }
}
