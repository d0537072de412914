namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// A user of the CRM account.
    /// </summary>
    public sealed class ZohoUser
    {
        /// <summary>
        /// Constructs a user from the values of a user list answer; only the id is kept.
        /// </summary>
        internal ZohoUser(string email, string name, string id, string role, string profile, bool status, bool confirm)
        {
            Id = id;
        }

        /// <summary>
        /// Gets the user's id.
        /// </summary>
        public string Id { get; }
    }
}
