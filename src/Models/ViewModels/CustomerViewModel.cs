using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Enum;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Resources;
using iService.Views.Customer;
using iService.Views.Dialogs.Services.Implementation;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Customer = iService.Models.BusinessObjects.Major.Customer;

namespace iService.Models.ViewModels
{
    /// <summary>
    /// Class CustomerViewModel.
    /// Implements the <see cref="ViewModelBase" />
    /// </summary>
    /// <seealso cref="ViewModelBase" />
    public class CustomerViewModel : ViewModelBase
    {
        /// <summary>
        /// The customer
        /// </summary>
        private Customer _customer;

        /// <summary>
        /// The old customer
        /// </summary>
        private readonly Customer _oldCustomer;
        /// <summary>
        /// The read response
        /// </summary>
        private readonly ReadResponse _readResponse;

        /// <summary>
        /// The identifier
        /// </summary>
        private string _id;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerViewModel"/> class.
        /// </summary>
        /// <param name="customerRecId">The customer record identifier.</param>
        /// <param name="readResponse">The read response.</param>
        public CustomerViewModel(string customerRecId, ReadResponse readResponse)
        {
            // The read response is kept for the mail subject and the alternate contact number.
            _readResponse = readResponse;
            // Both fields start as the same reference, so SaveVisible stays false until a
            // different customer object is picked; an unknown record id yields an empty Customer
            // rather than null.
            _oldCustomer = _customer = SqlDbBase.Instance.DatabaseConnection.Table<Customer>().SingleOrDefault(x => x.BusObRecId == customerRecId) ?? new Customer();
        }

        /// <summary>
        /// Gets the horizontal option.
        /// </summary>
        /// <value>The horizontal option.</value>
        public LayoutOptions HorizontalOption => Xamarin.Forms.Device.Idiom switch
        {
            TargetIdiom.Tablet => LayoutOptions.Center,
            _ => LayoutOptions.FillAndExpand
        };

        /// <summary>
        /// Gets the full name.
        /// </summary>
        /// <value>The full name.</value>
        public string FullName
        {
            get => _customer?.FullName;
        }
        /// <summary>
        /// Gets the width request.
        /// </summary>
        /// <value>The width request.</value>
        public double WidthRequest
        {
            get => 500;
        }

        /// <summary>
        /// Gets the avatar.
        /// </summary>
        /// <value>The avatar.</value>
        public ImageSource Avatar
        {
            get => _customer?.AvatarImage;
        }
        /// <summary>
        /// Gets the email.
        /// </summary>
        /// <value>The email.</value>
        public string Email
        {
            get => _customer?.Email;
        }

        /// <summary>
        /// Gets the name of the customer type.
        /// </summary>
        /// <value>The name of the customer type.</value>
        public string CustomerTypeName
        {
            get => _customer?.CustomerTypeName;
        }

        /// <summary>
        /// Gets the phone.
        /// </summary>
        /// <value>The phone.</value>
        public string Phone
        {
            get => _customer?.Phone;
        }

        /// <summary>
        /// Gets the department.
        /// </summary>
        /// <value>The department.</value>
        public string Department
        {
            get => _customer?.Department;
        }

        /// <summary>
        /// Gets the address1.
        /// </summary>
        /// <value>The address1.</value>
        public string Address1
        {
            get => _customer?.Address1;
        }

        /// <summary>
        /// Gets the address2.
        /// </summary>
        /// <value>The address2.</value>
        public string Address2
        {
            get => _customer?.Address2;
        }

        /// <summary>
        /// Gets the city.
        /// </summary>
        /// <value>The city.</value>
        public string City
        {
            get => _customer?.City;
        }

        /// <summary>
        /// Gets the country.
        /// </summary>
        /// <value>The country.</value>
        public string Country
        {
            get => _customer?.Country;
        }

        /// <summary>
        /// Gets the office.
        /// </summary>
        /// <value>The office.</value>
        public string Office
        {
            get => _customer?.Office;
        }

        /// <summary>
        /// Gets the building.
        /// </summary>
        /// <value>The building.</value>
        public string Building
        {
            get => _customer?.Building;
        }

        /// <summary>
        /// Gets the room.
        /// </summary>
        /// <value>The room.</value>
        public string Room
        {
            get => _customer?.Room;
        }

        /// <summary>
        /// Gets the manager.
        /// </summary>
        /// <value>The manager.</value>
        public string Manager
        {
            get => _customer?.Manager;
        }

        /// <summary>
        /// Gets the name of the sla.
        /// </summary>
        /// <value>The name of the sla.</value>
        public string SLAName
        {
            get => _customer?.SLAName;
        }

        /// <summary>
        /// Gets the name of the province state.
        /// </summary>
        /// <value>The name of the province state.</value>
        public string ProvinceStateName
        {
            get => _customer?.ProvinceStateName;
        }

        /// <summary>
        /// Gets the mobile.
        /// </summary>
        /// <value>The mobile.</value>
        public string Mobile
        {
            get => _customer?.Mobile;
        }

        /// <summary>
        /// Gets the vip.
        /// </summary>
        /// <value>The vip.</value>
        public string VIP
        {
            // Unlike the other getters this dereferences _customer directly; a null VIP shows as
            // an empty string, otherwise YES or NO.
            get => _customer.VIP != null ? _customer.VIP.Value ? "YES" : "NO" : string.Empty;
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public string Status
        {
            get => _customer?.Status;
        }

        /// <summary>
        /// Gets the postal code zip.
        /// </summary>
        /// <value>The postal code zip.</value>
        public string PostalCodeZip
        {
            get => _customer?.PostalCodeZip;
        }

        /// <summary>
        /// Gets the fax number.
        /// </summary>
        /// <value>The fax number.</value>
        public string FaxNumber
        {
            get => _customer?.FaxNumber;
        }

        /// <summary>
        /// Gets the longitude.
        /// </summary>
        /// <value>The longitude.</value>
        public string Longitude
        {
            get => _customer?.Longitude ;
        }

        /// <summary>
        /// Gets the latitude.
        /// </summary>
        /// <value>The latitude.</value>
        public string Latitude
        {
            get => _customer?.Latitude;
        }

        /// <summary>
        /// Gets the GPS.
        /// </summary>
        /// <value>The GPS.</value>
        public string GPS
        {
            // Longitude comes first, for example "4.89 52.37"; when both are null the result is a
            // single space.
            get => Longitude + " " + Latitude;
        }

        /// <summary>
        /// Gets the open mail.
        /// </summary>
        /// <value>The open mail.</value>
        public ICommand OpenMail => new Command(() =>
        {
            if (_customer == null)
            {
                Display.DisplayMessage(AppResources.EmailFailed, AppResources.CustomerDetailsNotAvailable, AppResources.OK);
                return;
            }
            if (string.IsNullOrEmpty(Email))
            {
                Display.DisplayMessage(AppResources.Attention, AppResources.CustomerDetailsNotAvailable, AppResources.OK);
                return;
            }

            var emailAdress = new List<string> { Email };
            // The subject joins the public id and the short description, for example "12345
            // Printer offline".
            string subject = _readResponse.BusObPublicId + " " + _readResponse.ReadFieldInformation("ShortDescription");
            string body = AppResources.Dear + " " + FullName;
            var mail = new Mail();
            mail.SendEmail(emailAdress, subject, body);
        });

        /// <summary>
        /// Gets the open phone.
        /// </summary>
        /// <value>The open phone.</value>
        public ICommand OpenPhone => new Command(() =>
        {
            if (_customer == null)
            {
                Display.DisplayMessage(AppResources.CallingFailed, AppResources.CustomerDetailsNotAvailable, AppResources.OK);
                return;
            }

            var phone = new List<string>();
            // Unlike the next two checks, this comparison is case-sensitive, so a Mobile of "n/a"
            // is still added.
            if (!string.IsNullOrEmpty(Mobile) && Mobile != "N/A")
            {
                phone.Add(Mobile);
            }
            if (!string.IsNullOrEmpty(Phone) && Phone.ToUpper() != "N/A")
            {
                phone.Add(Phone);
            }
            // The alternate contact field is read from the record, not the customer, and is
            // offered as a third number after mobile and phone.
            if (!string.IsNullOrEmpty(_readResponse.ReadFieldInformation("SelfServiceAltContactInfo")) && _readResponse.ReadFieldInformation("SelfServiceAltContactInfo").ToUpper() != "N/A")
            {
                phone.Add(_readResponse.ReadFieldInformation("SelfServiceAltContactInfo"));
            }
            // The call is started only when at least one usable number remains.
            if (!phone.Any())
            {
                Display.DisplayMessage(AppResources.PhoneError, AppResources.CustomerDetailsNotAvailable, AppResources.OK);
                return;
            }
            var phoneObj = new Phone();
            phoneObj.MakeCall(phone);
        });

        /// <summary>
        /// Gets the open location.
        /// </summary>
        /// <value>The open location.</value>
        public ICommand OpenLocation => new Command(async () =>
        {
            if (_customer == null)
            {
                Display.DisplayMessage(AppResources.NavigationFailed, AppResources.CustomerDetailsNotAvailable, AppResources.OK);
                return;
            }
            // Empty or "N/A" parts, in any case, become empty strings so they are left out of the
            // navigation address.
            var adress = new Placemark
            {
                CountryName = string.IsNullOrEmpty(Country) || Country.ToUpper() == "N/A" ? string.Empty : Country,
                Locality = string.IsNullOrEmpty(City) || City.ToUpper() == "N/A" ? string.Empty : City,
                Thoroughfare = string.IsNullOrEmpty(Address1) || Address1.ToUpper() == "N/A" ? string.Empty : Address1,
                SubThoroughfare = string.IsNullOrEmpty(Address2) || Address2.ToUpper() == "N/A" ? string.Empty : Address2,
                SubAdminArea = string.IsNullOrEmpty(ProvinceStateName) || ProvinceStateName.ToUpper() == "N/A" ? string.Empty : ProvinceStateName,
            };
            // Only the placemark is passed; the first two arguments are null.
            var navigation = new Navigation(null, null, adress);
            await navigation.StartNavigation();
        });

        /// <summary>
        /// Gets the customer tapped.
        /// </summary>
        /// <value>The customer tapped.</value>
        public ICommand CustomerTapped => new Command(async () =>
        {
            // A fresh message name per tap keeps the reply from reaching subscriptions made on
            // earlier taps.
            _id = Guid.NewGuid().ToString();
            MessagingCenter.Subscribe<Customer>(this, _id, messageSender =>
            {
                // Empty replies from a closed list are ignored, so the shown customer stays as it
                // was.
                if (messageSender != null && !string.IsNullOrEmpty(messageSender.BusObRecId))
                {
                    _customer = messageSender;
                    // Every public property is re-raised because all displayed values, including
                    // SaveVisible, derive from _customer.
                    var viewModelProps = typeof(CustomerViewModel).GetProperties();
                    foreach (var prop in viewModelProps)
                    {
                        OnPropertyChanged(prop.Name);
                    }
                }
                // The subscription is removed after the first reply, whether or not a customer was
                // picked.
                MessagingCenter.Unsubscribe<Customer>(this, _id);
            });
            await PopupNavigation.Instance.PushAsync(new CustomerList(_id));
        });

        /// <summary>
        /// Gets the save.
        /// </summary>
        /// <value>The save.</value>
        public ICommand Save => new Command(async () =>
        {
            var save = await new DialogService()
                .ShowConfirmationDialogAsync(AppResources.Attention, AppResources.AreYouSureYouWantToChangeTheCustomer, AppResources.YES, AppResources.NO);
            if (!save) return;
            // Subscribers to "CustomerSelected" receive the picked customer only after the user
            // confirms.
            MessagingCenter.Send(_customer, "CustomerSelected");
        });

        /// <summary>
        /// Gets a value indicating whether [save visible].
        /// </summary>
        /// <value><c>true</c> if [save visible]; otherwise, <c>false</c>.</value>
        public bool SaveVisible => _oldCustomer != _customer;
    }
}
