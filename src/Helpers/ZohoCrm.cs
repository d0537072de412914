/*
 * Turns a signup form into two Zoho CRM records, a lead and a contact, built from the same name,
 * email, phone and country, and inserts both through one client.
 */
using iService.Helpers.ZOHO;
using iService.Models.ViewModels;

namespace iService.Helpers
{
    public class ZohoCrm
    {
        private const string Token = "YOUR_ZOHO_AUTH_TOKEN";
        
        public bool OnCreateZohoCrmContact(SignupViewModel signupViewModel)
        {
            // A null form sends nothing and still reports success.
            if (signupViewModel == null)
                return true;

            // The lead takes first name, last name, email; the contact below takes email first.
            var zohoLead = new ZohoLead(NameSplitter.ParseName(signupViewModel.Name).FirstName, 
                                        NameSplitter.ParseName(signupViewModel.Name).LastName, 
                                        signupViewModel.Email)
            {
                PhoneNumber = signupViewModel.Phone,
                Country = signupViewModel.Country,
                Company = signupViewModel.Company
            };

            var zohoContact = new ZohoContact(signupViewModel.Email, 
                                              NameSplitter.ParseName(signupViewModel.Name).FirstName, 
                                              NameSplitter.ParseName(signupViewModel.Name).LastName)
            {
                Phone = signupViewModel.Phone,
                MailingCountry = signupViewModel.Country,
                OtherCountry = signupViewModel.Country,
                ExistingLanneviaUser = signupViewModel.LanneviaUser.ToString(),
                Description = "Contact Created by WorkForce Mobility Application"
            };

            var client = new ZohoCrmClient(Token);

            // Contact goes in before the lead; insert responses are ignored, so the result is
            // always true.
            client.InsertRecord(zohoContact);
            client.InsertRecord(zohoLead);

            return true;
        }
    }
}
