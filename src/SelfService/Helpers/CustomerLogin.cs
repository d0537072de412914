/*
 * Signs a customer in to the self-service app. It looks up the Customer business object whose
 * Email field matches the stored user name, then compares that record's MobilePassword field with
 * the stored password. StartLoginAsync shows an activity popup, runs GetData on a background task
 * and runs SaveData only when GetData returns true. GetData connects anonymously, loads the
 * service info and the Customer summary and schema, searches for the customer, and stores the
 * matching record in the shared StaticData singleton. SaveData then reads that same ActiveCustomer
 * and writes this device's registration back to the server.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using Login = iService.Helpers.Login;

namespace iService.SelfService.Helpers
{
    /// <summary>
    /// Login subclass for customer accounts; apart from the success flag, login state is passed
    /// through inherited properties and the StaticData singleton.
    /// </summary>
    public class CustomerLogin : Login
    {
        /// <summary>
        /// Stores the credentials on the base class and marks the shared session as a customer
        /// session at construction, before any login runs.
        /// </summary>
        public CustomerLogin(string companyCode, string username, string password)
        {
            CompanyCode = companyCode;
            Username = username;
            Password = password;
            StaticData.Instance.Type = Enum.UserType.Customer;
        }

        /// <summary>
        /// Returns true only when GetData finds and verifies the customer. Exceptions from the
        /// lookup or the save are caught and shown to the user, and the popup pushed first is
        /// removed in finally on every path, including the return inside the try.
        /// </summary>
        public override async Task<bool> StartLoginAsync()
        {
            var loginResult = false;
            var page = new ActivityPopup();
            try
            {
                await PopupNavigation.Instance.PushAsync(page, true);
                ActivityPopupViewModel.Instance.Message = AppResources.Login + "...";
                using (var tokenSource = new CancellationTokenSource())
                {
                    // loginResult is captured by the lambda, so the value set on the background
                    // thread is the one returned once the task is awaited; SaveData runs only
                    // after a successful lookup because it reads the ActiveCustomer that GetData
                    // sets.
                    var loginTask = Task.Run(() =>
                                             {
                                                 loginResult = GetData();
                                                 if (loginResult)
                                                 {
                                                     SaveData();
                                                 }
                                             }, tokenSource.Token);

                    // WhenAny over this single task completes when the login task completes, and
                    // awaiting loginTask afterwards rethrows any exception from GetData or
                    // SaveData so the catch block reports it.
                    if (await Task.WhenAny(loginTask).ConfigureAwait(false) == loginTask)
                    {
                        await loginTask.ConfigureAwait(false);
                        return loginResult;
                    }

                    tokenSource.Cancel();
                    loginTask.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage(AppResources.LoginError, ex.Message, AppResources.OK);
            }
            finally
            {
                await PopupNavigation.Instance.RemovePageAsync(page, true);
            }
            return loginResult;
        }

        /// <summary>
        /// When the registration ID already stored on the customer record equals this device's,
        /// nothing is written, so repeated logins from the same device send no save request.
        /// </summary>
        private static void SaveData()
        {
            if (StaticData.Instance.ActiveCustomer.ReadFieldInformation("MobileDeviceRegistrationID") == Settings.MobileDeviceRegistrationId)
            {
                return;
            }
            // The device type label depends on the running platform; on any platform not listed
            // here MobileDeviceType is left unchanged, while the remaining device fields are still
            // set.
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.Android:
                    StaticData.Instance.ActiveCustomer.SetFieldInformation("Android", "MobileDeviceType", false);
                    break;
                case Xamarin.Forms.Device.iOS:
                    StaticData.Instance.ActiveCustomer.SetFieldInformation("Apple", "MobileDeviceType", false);
                    break;
                case Xamarin.Forms.Device.UWP:
                    StaticData.Instance.ActiveCustomer.SetFieldInformation("Windows", "MobileDeviceType", false);
                    break;
            }

            StaticData.Instance.ActiveCustomer.SetFieldInformation(Settings.MobileDeviceRegistrationId,
                                                                 "MobileDeviceRegistrationID",
                                                                 false);
            StaticData.Instance.ActiveCustomer.SetFieldInformation(Settings.DeviceId, "MobileDeviceID", false);
            // The timestamp is formatted with the service's CsmCulture, so the text the server
            // receives follows that culture's date pattern, for example day before month for
            // en-GB.
            StaticData.Instance.ActiveCustomer.SetFieldInformation(DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture)), "MobileDeviceLastUpdated",
                                                                 false);

            // Sends the active customer's whole field set with Persist set, so the three or four
            // device fields changed above are saved in one request.
            var saveRequest = new SaveRequest
            {
                BusObRecId = StaticData.Instance.ActiveCustomer.BusObRecId,
                BusObId = StaticData.Instance.ActiveCustomer.BusObId,
                Fields = StaticData.Instance.ActiveCustomer.Fields,
                CacheKey = string.Empty,
                CacheScope = null,
                Persist = true
            };

            LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(saveRequest, true);
            
            // Replaces ActiveCustomer with the object returned by ReadResponseReset.UpdateFields
            // for the current record, so later reads use that object rather than the one just
            // saved.
            StaticData.Instance.ActiveCustomer =
                new ReadResponseReset(StaticData.Instance.ActiveCustomer).UpdateFields();
        }

        /// <summary>
        /// Runs the blocking login sequence. It returns false as soon as the token check fails, the
        /// Customer summary or schema is missing, the search finds nothing, or the password check
        /// fails, and ActiveCustomer is left untouched in each of those cases.
        /// </summary>
        private bool GetData()
        {
            ActivityPopupViewModel.Instance.Progress = AppResources.Authenticating + "...";
            //Log at anonymous level
            StaticData.Instance.ActiveToken = null;

            // Points the shared service API at the configured endpoint with the anonymous client
            // ID and no user name or password, after clearing the active token above; the service
            // info request and token check below run under these settings.
            LanneviaServiceApi.Instance.ServiceApi =
                new Connector.Api.ServiceApi(ConnectionConfiguration.ConnectionString +
                                             ConnectionConfiguration.LanneviaAPI);
            LanneviaServiceApi.Instance.ClientId = ConnectionConfiguration.AnonymousClientID;
            LanneviaServiceApi.Instance.EndPoint = ConnectionConfiguration.ConnectionString +
                                                   ConnectionConfiguration.LanneviaAPI;
            LanneviaServiceApi.Instance.UserName = null;
            LanneviaServiceApi.Instance.Password = null;
            LanneviaServiceApi.Instance.AuthMode = Enum.AuthModes.Internal;
            StaticData.Instance.ActiveServiceInfo = LanneviaServiceApi.Instance?.ServiceGetServiceInfoV1(false);
            // A Failed token status stops the login before any customer data is requested.
            if (LanneviaServiceApi.Instance?.CheckTokenResponse(true) == Enum.ServiceTokenStatus.Failed)
            {
                return false;
            }

            var customerInfo =
                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("Customer", true);
            if (customerInfo == null)
            {
                return false;
            }

            var customerSchema =
                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(customerInfo.BusObId, false, true);
            if (customerSchema == null)
            {
                return false;
            }

            // Filters customers on Email equal to Settings.CustomerUserName; if the schema has no
            // field named Email the FieldId is null, and SingleOrDefault throws if more than one
            // field has that name.
            var searchResult = new SearchResultsRequest
            {
                BusObId = customerInfo.BusObId,
                IncludeAllFields = false,
                Filters = new[]
                          {
                              new FilterInfo
                              {
                                  Value = Settings.CustomerUserName,
                                  Operator = "eq",
                                  FieldId = customerSchema.FieldDefinitions.SingleOrDefault(x => x.Name == "Email")?.FieldId
                              }
                          }.ToList()
            };

            var searchResultResponse =
                LanneviaSearchesApi.Instance
                                  .SearchesGetSearchResultsAdHocV1(searchResult, true);
            // No response or zero matches means no customer has that email; when several match,
            // only the first result is loaded.
            if (searchResultResponse == null ||
                !searchResultResponse.BusinessObjects.Any())
            {
                return false;
            }
            var user =
                LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(searchResultResponse.BusinessObjects[0].BusObId,
                                                                                      searchResultResponse.BusinessObjects[0].BusObRecId,
                                                                                      true);
            // An empty MobilePassword marks a customer without mobile access, which is reported
            // with a different message from a wrong password.
            if (string.IsNullOrEmpty(user.ReadFieldInformation("MobilePassword")))
            {
                Display.DisplayMessage(AppResources.LoginError,
                                       "You have not been set up wth\nmobile device access.\nPlease contact Lannevia Support for access.",
                                       AppResources.OK);
                return false;
            }

            // The string comparison is ordinal and case-sensitive, so "Secret" and "secret" do not
            // match.
            if (user.ReadFieldInformation("MobilePassword") != Settings.CustomerPassword)
            {
                Display.DisplayMessage(AppResources.LoginError,
                                       "Username and/or Password incorrect\nPlease check you username and password\nand try again.\nTo reset your password please contact\nyour Lannevia support",
                                       AppResources.OK);
                return false;
            }

            StaticData.Instance.ActiveCustomer = user;
            // The avatar image is fetched only when the Avatar field holds a value; otherwise
            // CustomerAvatar keeps whatever it held before.
            if (!string.IsNullOrEmpty(StaticData.Instance.ActiveCustomer?.ReadFieldInformation("Avatar")))
            {
                StaticData.Instance.CustomerAvatar =
                    LanneviaCoreApi.Instance
                                      .CoreGetGalleryImageV1(StaticData.Instance.ActiveCustomer?.ReadFieldInformation(
                                                                 "Avatar"), null, null, false);
            }
            return true;
        }
    }
}
