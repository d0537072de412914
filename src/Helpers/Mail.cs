using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace iService.Helpers
{
    /// <summary>
    /// Class to send an email
    /// </summary>
    public class Mail
    {
        /// <summary>
        /// Send an email
        /// </summary>
        /// <param name="emailList">List of email addresses to send too</param>
        /// <param name="subject">Subject of the email</param>
        /// <param name="body">Body of the email</param>
        public async void SendEmail(List<string> emailList, string subject, string body)
        {
            //Check to see if we need to get more contact details from the list provided
            var contacts = emailList.Count == 1 ? emailList : await GetEmailAddress(emailList);

            //Check we have atleast one email adddress
            if (contacts == null || !contacts.Any())
                return;
            
            //Send email
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var message = new EmailMessage
                    {
                        Subject = subject,
                        Body = body,
                        To = contacts
                    };
                    await Xamarin.Essentials.Email.ComposeAsync(message);
                }
                catch (FeatureNotSupportedException)
                {
                    Display.DisplayMessage("Attention!", "E-mail not supported on this device.", "OK");
                }
                catch (System.Exception ex)
                {
                    Display.DisplayMessage("Attention!", "E-mail not supported on this device.\nError:\n" + ex.Message + " ", "OK");
                }
            });
        }

        /// <summary>
        /// If there are multiple email addresses we need to provide a list for a user to select which email address should get the email
        /// </summary>
        /// <param name="emailsAddresses">List of available email addresses</param>
        /// <returns>New list of email addresses to send an email too</returns>
        private static async System.Threading.Tasks.Task<List<string>> GetEmailAddress(List<string> emailsAddresses)
        {
            var action = string.Empty;
            
            emailsAddresses.Add("Add All");
            action = await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayActionSheet("Select Email Address...", "Cancel", null, emailsAddresses.ToArray()));
            switch (action)
            {
                case "Add All":
                    return emailsAddresses.Where(x => x != "Add All").ToList();
                case "Cancel":
                    return null;
                default:
                    return new List<string>
                    {
                        action
                    };
            }
        }
    }
}
