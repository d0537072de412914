/*
 * Dials a phone number through the platform dialer, letting the user pick from an action sheet
 * when more than one number is supplied.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace iService.Helpers
{
    public class Phone
    {
        /// <summary>
        /// This is async void, so callers cannot await it or observe its errors; every failure is
        /// caught here and shown as a message. An empty list also goes to the action sheet, which
        /// then has no numbers to pick.
        /// </summary>
        public async void MakeCall(List<string> phoneNumber)
        {
            try
            {
                var number = phoneNumber.Count == 1
                    ? phoneNumber[0]
                    : await GetPhoneNumber(phoneNumber.ToArray());

                if (!string.IsNullOrEmpty(number))
                {
                    PhoneDialer.Open(number);
                }
            }
            catch (ArgumentNullException)
            {
                Display.DisplayMessage("Phone Error", "Number was null or white space", "OK");
            }
            catch (FeatureNotSupportedException)
            {
                Display.DisplayMessage("Phone Error", "Phone Dialer is not supported on this device.", "OK");
            }
            catch (Exception)
            {
                Display.DisplayMessage("Phone Error", "Other error has occurred.", "OK");
            }
        }

        private async Task<string> GetPhoneNumber(string[] numbers)
        {
            var response = await Application.Current.MainPage.DisplayActionSheet("Select phone number...", "Cancel",
                null, numbers);

            // Cancel maps to an empty string, which MakeCall treats as nothing to dial.
            return response == "Cancel" ? string.Empty : response;
        }
    }
}
