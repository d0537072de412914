namespace iService.Helpers.ZOHO
{
    /// <summary>
    /// A record of the CRM's Leads module.
    /// </summary>
    [ModuleName("Leads")]
    public sealed class ZohoLead : ZohoEntity
    {
        /// <summary>
        /// Constructs a new lead.
        /// </summary>
        public ZohoLead(string firstName, string lastName, string email)
        {
            SetValue("First_Name", firstName);
            SetValue("Last_Name", lastName);
            SetValue("Email", email);
        }

        /// <summary>
        /// Sets the phone number.
        /// </summary>
        public string PhoneNumber
        {
            set => SetValue("Phone", value);
        }

        /// <summary>
        /// Sets the country.
        /// </summary>
        public string Country
        {
            set => SetValue("Country", value);
        }

        /// <summary>
        /// Sets the company.
        /// </summary>
        public string Company
        {
            set => SetValue("Company", value);
        }
    }
}
