namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// A record of the CRM's Contacts module.
    /// </summary>
    [ModuleName("Contacts")]
    public sealed class ZohoContact : ZohoEntity
    {
        /// <summary>
        /// Constructs a new contact.
        /// </summary>
        public ZohoContact(string email, string firstName, string lastName)
        {
            SetValue("Email", email);
            SetValue("First_Name", firstName);
            SetValue("Last_Name", lastName);
        }

        /// <summary>
        /// Sets the phone number.
        /// </summary>
        public string Phone
        {
            set => SetValue("Phone", value);
        }

        /// <summary>
        /// Sets the mailing address country.
        /// </summary>
        public string MailingCountry
        {
            set => SetValue("Mailing_Country", value);
        }

        /// <summary>
        /// Sets the other address country.
        /// </summary>
        public string OtherCountry
        {
            set => SetValue("Other_Country", value);
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        public string Description
        {
            set => SetValue("Description", value);
        }

        /// <summary>
        /// Sets whether the contact already uses a Lannevia server (the app's own CRM field).
        /// </summary>
        public string ExistingLanneviaUser
        {
            set => SetValue("Existing_Lannevia_User", value);
        }
    }
}
