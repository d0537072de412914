/*
 * Read-only view model for a configuration item popup, built from the local SQLite copy of the
 * item and of the user it is assigned to. Both lookups happen once in the constructor, and every
 * property then exposes a value from them.
 */
using System.Linq;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using Xamarin.Forms;

namespace iService.Models.ViewModels
{
	public class ConfigurationPopUpViewModel : ViewModelBase
	{
		#region Fields

		private readonly ConfigurationItem _configurationItem;

		private readonly UserInfo _user;

		#endregion Fields

	    public ConfigurationPopUpViewModel(string configurationItemRecId)
	    {
	        // Falls back to an empty ConfigurationItem when no row matches, so the user lookup
	        // below always has an item to read; more than one match throws.
	        _configurationItem = SqlDbBase.Instance.DatabaseConnection.Table<ConfigurationItem>().SingleOrDefault(x => x.BusObRecId == configurationItemRecId) ?? new ConfigurationItem();
	        // Matches the user on the item's AssignedToID; with no match _user stays null and the
	        // email and phone properties return null.
	        _user = SqlDbBase.Instance.DatabaseConnection.Table<UserInfo>().FirstOrDefault(x => x.BusObRecId == _configurationItem.AssignedToID);
	    }
        #region Properties

        /// <summary>
        /// Fills the available width on every idiom except tablets, where the popup is centred.
        /// </summary>
        public LayoutOptions HorizontalOption =>
			Device.Idiom != TargetIdiom.Tablet ? LayoutOptions.FillAndExpand : LayoutOptions.Center;

		public double WidthRequest => 500;

		public string OwnedBy => _configurationItem?.AssignedTo;

		public string OwnedByEmail => _user?.Email;

		public string Phone => _user?.Phone;

		public string ConfigurationItemTypeName => _configurationItem?.ConfigurationItemTypeName;

		public string FriendlyName => _configurationItem?.FriendlyName;

		public string AssetTag => _configurationItem?.AssetTag;

		public string AssetType => _configurationItem?.AssetType;

		public string HostName => _configurationItem?.HostName;

		public string Manufacturer => _configurationItem?.Manufacturer;

		public string AssetStatus => _configurationItem?.Status;

		public string SerialNumber => _configurationItem?.SerialNumber;

		public string Barcode => _configurationItem?.Barcode;

		public string CreatedDateTime => _configurationItem?.CreatedDateTime.ToString();

		public string LastModifiedDateTime => _configurationItem?.LastModifiedDateTime.ToString();
        #endregion Properties
    }
}
