/*
 * Wraps one ReadResponse record of a configuration item for the Xamarin.Forms detail page. Nearly
 * every property reads or writes one field of that shared record and raises a change notification,
 * so bindings and the record stay in step. Commands open popups through Rg.Plugins.Popup:
 * customer, related item, status selector, team picker, edit and information. Several popups hand
 * results back through MessagingCenter, subscribing before the popup is pushed and unsubscribing
 * after the first message. Changing AssetStatus also saves the matching local SQLite row and
 * uploads the record, and the edit flow runs StoreAndUploadReadResponse. StatusTapped only opens
 * the status selector once the active user owns the item, offering ownership first when nobody
 * does.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using iService.Connector.Model;
using iService.Enum;
using iService.Helpers;
using iService.Helpers.Sqlite;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using LookupTableViewCell = iService.Models.ViewCells.LookupTableViewCell;

namespace iService.Models.ViewModels
{
	/// <summary>
	/// ReadResponse, StatusIconVisible, OnPropertyChanged and StoreAndUploadReadResponse are not
	/// declared in this class and come from ViewModelBase; ReadResponse is the single piece of
	/// state that every member here reads or writes.
	/// </summary>
	public class ConfigurationItemViewModel : ViewModelBase
	{
	    /// <summary>
	    /// Turns on the status icon and makes the given record the source for every field property;
	    /// most getters dereference it without a null check, so a non-null record is expected.
	    /// </summary>
	    public ConfigurationItemViewModel(ReadResponse configurationItem)
	    {
	        StatusIconVisible = true;
	        ReadResponse =configurationItem;
	    }
        /// <summary>
        /// Setting this only updates the in-memory record and notifies bindings; unlike AssetStatus
        /// it neither writes the local row nor uploads anything.
        /// </summary>
        public string Status
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new Command is built on every read of the property; it opens the customer view for
        /// CustomerRecID inside a titled popup and also hands that view the whole record.
        /// </summary>
        public ICommand Customer
        {
            get => new Command(async () => { await PopupNavigation.Instance.PushAsync(new Views.Popup.BasePopUpPage("Customer", new Views.Customer.Customer(CustomerRecID, ReadResponse))); });
        }

        /// <summary>
        /// Opens the CMDB popup for the id held in ConfigItemRecID, the same property that the edit
        /// flow in TaskBarItems overwrites with a selected item's record id.
        /// </summary>
        public ICommand ConfigItem
        {
            get => new Command(async () => { await PopupNavigation.Instance.PushAsync(new Views.ConfigurationItem.CMDBPopUp(new CmdbPopUpViewModel(ConfigItemRecID))); });
        }

        /// <summary>
        /// A fresh Details view bound to this view model is built on each read, so raising a change
        /// for SubPage makes the page take a new view showing current values.
        /// </summary>
        public ContentView SubPage => new Views.ConfigurationItem.Details(this);
        /// <summary>
        /// Null-safe and read-only: yields null when no record is held.
        /// </summary>
        public string BusObPublicId => ReadResponse?.BusObPublicId;
        /// <summary>
        /// The setter writes the field at once but queues the rest on the UI thread, so it returns
        /// before the popup closes, the notifications fire or the upload completes.
        /// </summary>
        public string AssetStatus
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse?.SetFieldInformation(value);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Closes only the topmost popup, and only when one is open, so an empty popup
                    // stack is left alone.
                    if (PopupNavigation.Instance.PopupStack.Any())
                    {
                        await PopupNavigation.Instance.PopAsync();
                    }
                    await Task.Delay(200);
                    OnPropertyChanged();
                    // IconStatus and SubPage are both computed from AssetStatus, so they are
                    // notified together with it; without these two the icon and the details view
                    // would keep showing the old status.
                    OnPropertyChanged(nameof(IconStatus));
                    OnPropertyChanged(nameof(SubPage));
                    // The record is saved and uploaded with the local ConfigurationItem row, which
                    // the page and the Edit popup read, kept in step.
                    var configurationItem = SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjects.Major.ConfigurationItem>().SingleOrDefault(x => x.BusObRecId == ReadResponse.BusObRecId);
                    // SingleOrDefault above throws if more than one local row has this BusObRecId;
                    // when no row matches, nothing is stored locally but the upload below still
                    // runs with a null row.
                    if (configurationItem != null) configurationItem.Status = value;
                    // The upload model is built from the whole record as an Update, not from the
                    // status field alone, and the local row is passed along with it.
                    await new LanneviaUpload().UploadBusinessObject(LanneviaUpload.CreateBusinessObjectUploadModel(ReadResponse, UploadType.Update), null, null, configurationItem);
                });
            }
        }

        /// <summary>
        /// Example with an unowned item and two teams: the user confirms, becomes owner, picks a
        /// team in the list popup, and the selector opens from the message handler. With one team,
        /// that team is set directly and the selector opens at the end. An item owned by someone
        /// else only shows a message.
        /// </summary>
        public ICommand StatusTapped
        {
            get => new Command(async () =>
            {
                // An empty owner id means nobody owns the item yet, so the user is offered
                // ownership before anything else happens.
                if (string.IsNullOrEmpty(OwnedByID))
                {
                    bool answer = await new Views.Dialogs.Services.Implementation.DialogService().ShowConfirmationDialogAsync(Resources.AppResources.Ownership,Resources.AppResources.TakeOwnership, Resources.AppResources.YES, Resources.AppResources.NO);
                    if (answer == false)
                    {
                        return;
                    }

                    // A fresh GUID serves as the MessagingCenter message name, so only the list
                    // page opened by this tap answers this subscription.
                    var id = Guid.NewGuid().ToString();
                    // Maps the active user's teams to list rows, with TeamName as the shown text
                    // and TeamId carried as the item id.
                    var teamList = StaticData.Instance.ActiveUser.Teams.Select(item => new LookupTableListItem
                    {
                        LookupTableItem = item.TeamName,
                        LookupTableItemID = item.TeamId
                    }).ToList();
                    // Owner name and id are written before any team is chosen, so they stay set
                    // even if the team list popup is left without a selection.
                    OwnedBy = StaticData.Instance.ActiveUser.ReadFieldInformation("FullName");
                    OwnedByID = StaticData.Instance.ActiveUser.RecordId;

                    if (teamList.Count > 1)
                    {
                        // Subscribed before the list popup is pushed, so the selection cannot be
                        // sent before anyone listens. A null sender leaves the team unset and
                        // opens no selector.
                        MessagingCenter.Subscribe<object>(this, id, messageSender =>
                        {
                            if (messageSender != null)
                            {
                                OwnedByTeam = ((LookupTableListItem) messageSender).LookupTableItem;
                                OwnedByTeamID = ((LookupTableListItem) messageSender).LookupTableItemID;
                                // Queued on the main thread because a MessagingCenter handler runs
                                // on whatever thread sent the message.
                                Device.BeginInvokeOnMainThread(async () => { await PopupNavigation.Instance.PushAsync(new Views.ConfigurationItem.ConfigItemStatusSelector(this)); });
                            }

                            MessagingCenter.Unsubscribe<LookupTableListItem>(this, id);
                        });
                        // The list page receives the message name so it can send the chosen
                        // LookupTableListItem back to the handler above.
                        await PopupNavigation.Instance.PushAsync(new Views.Popup.BasePopUpPage("Select team to reassign task", new Views.Popup.ListViewPage(new LookupTableViewCell(), teamList, id, "LookupTableItem")));
                        // Returns here because in the multi-team case the selector is opened by
                        // the message handler once a team is picked, not by the code below.
                        return;
                    }

                    // This is reached when the user has one team or none. With none, the item
                    // keeps its owning team.
                    if (teamList.Count == 1)
                    {
                        // Reads the team straight from the user's Teams list; it holds the same
                        // name and id as teamList[0].
                        OwnedByTeam = StaticData.Instance.ActiveUser.Teams[0].TeamName;
                        OwnedByTeamID = StaticData.Instance.ActiveUser.Teams[0].TeamId;
                    }
                }

                // Ownership is read again from the record. After the branch above it holds the
                // active user's id, so a freshly taken item passes. An id belonging to another
                // user stops here with a message.
                if (!string.IsNullOrEmpty(OwnedByID) && OwnedByID != StaticData.Instance.ActiveUser.RecordId)
                {
                    Display.DisplayMessage(Resources.AppResources.Ownership, Resources.AppResources.YouCannotActionThisTask,Resources.AppResources.OK);
                    return;
                }

                // Reached for items the active user already owned, and after taking ownership with
                // one team or none.
                await PopupNavigation.Instance.PushAsync(new Views.ConfigurationItem.ConfigItemStatusSelector(this));
            });
        }

        /// <summary>
        /// Like the string properties below, this reads and writes one field of the shared record
        /// through its helpers, called without a field name, and notifies bindings on every set,
        /// even when the value is unchanged.
        /// </summary>
        public string AssetTag
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string AssetType
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string AssetOwner
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string Barcode
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string BIOSVersion
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string BuildingID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string CellularEnabled
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string ConfigurationItemTypeID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string ConfigurationItemTypeName
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string CreatedBy
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string CreatedByID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string CreatedDateTime
        {
	        get=> ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Target of the ConfigItem command; the edit flow overwrites it with the selected item's
        /// record id before storing.
        /// </summary>
        public string ConfigItemRecID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string FriendlyName
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string HostName
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string IPAddresV6
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string IPAddress
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string LastModBy
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string LastModifiedDateTime
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string LastModificationTimeStamp
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string LocationBuilding
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string LocationFloor
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string LocationRoom
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string MACAddress
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string MaintenanceCalendar
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string Manufacturer
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string Model
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set to the active user's FullName field when ownership is taken in StatusTapped.
        /// </summary>
        public string OwnedBy
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string OwnedByEmail
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// An empty value means unowned; StatusTapped compares it with the active user's RecordId
        /// before allowing a status change.
        /// </summary>
        public string OwnedByID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Filled from the team chosen in the list popup, or from the only team the user has.
        /// </summary>
        public string OwnedByTeam
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string OwnedByTeamID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string ParentRecID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string NextStatus
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string NextStatusOneStep
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string NextStatusText
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string NumberCPUs
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string OperatingSystem
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string ParentType
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PhysicalMemory
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PrimaryUse
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PrimaryUserAvatar
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PrimaryUserEmail
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PrimaryUserName
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PrimaryUserPhone
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PrimaryUserRecID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PrimaryUserVIP
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PurchaseDate
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PurchasePrice
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string PurchaseType
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string AmountRAM
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string SelectedStatus
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string SerialNumber
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string SLAID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string SLAName
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string StatusID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string CustomerTypeID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Passed to the customer view by the Customer command.
        /// </summary>
        public string CustomerRecID
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        public string CustomerDisplayName
        {
            get => ReadResponse.ReadFieldInformation();
            set
            {
                ReadResponse.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Recomputed from AssetStatus on each read, with the screen background colour passed for
        /// both colour arguments; the AssetStatus setter raises a change for this property so the
        /// icon follows the status.
        /// </summary>
        public override ImageSource IconStatus => BusinessObjects.Major.ConfigurationItem.StatusImage(AssetStatus, (Color)Application.Current.Resources["ScreenBackground"], (Color)Xamarin.Forms.Application.Current.Resources["ScreenBackground"]);

        /// <summary>
        /// Null-safe both ways, but unlike most properties its setter raises no change
        /// notification, so bound views keep the previous value until something else notifies.
        /// </summary>
        public string ReviewByDeadline
        {
            get => ReadResponse?.ReadFieldInformation();
            set => ReadResponse?.SetFieldInformation(value);
        }

        /// <summary>
        /// Null-safe: reads null and ignores writes when no record is held, yet still notifies on
        /// every set.
        /// </summary>
        public string ShortDescription
        {
            get => ReadResponse?.ReadFieldInformation();
            set
            {
                ReadResponse?.SetFieldInformation(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Builds a new horizontal bar holding the edit and information items on every read; the
        /// commands inside capture this view model.
        /// </summary>
        public StackLayout TaskBarItems
        {
            get
            {
	            var changeEdit = new Controls.TaskBarItem
	            {
		            HorizontalOptions = LayoutOptions.Center,
		            Source = new Helpers.SvgImageResourceExtension { Source = "Resources.Images.ConfigurationItem.TaskBar.edit.svg", ImageColor = ((Color) Xamarin.Forms.Application.Current.Resources["ElementBackground"]) }.ProvideValue(),
		            TapCommand = new Command(async () =>
		            {
			            // Subscribes to a fixed message name before the CMDB popup is pushed, so
			            // any ConfigurationItem sent under that name reaches this handler.
			            Xamarin.Forms.MessagingCenter.Subscribe<Models.BusinessObjects.Major.ConfigurationItem>(this, "ConfigurationItemSelected", messageSender =>
			            {
				            if (messageSender != null)
				            {
					            ConfigItemRecID = messageSender.BusObRecId;
					            // Stores and uploads the record with the new related id only when
					            // the inherited command currently allows it; otherwise the id
					            // changes only in memory.
					            if (StoreAndUploadReadResponse.CanExecute(null))
					            {
						            StoreAndUploadReadResponse.Execute(null);
					            }
				            }

				            // Unsubscribes after the first message, null or not, so each tap
				            // handles at most one selection.
				            Xamarin.Forms.MessagingCenter.Unsubscribe<Models.BusinessObjects.Major.ConfigurationItem>(this, "ConfigurationItemSelected");
			            });
			            // The popup is opened for this record's own BusObRecId, while the
			            // selection it sends back is written to ConfigItemRecID.
			            await PopupNavigation.Instance.PushAsync(new Views.ConfigurationItem.CMDBPopUp(new CmdbPopUpViewModel(ReadResponse.BusObRecId)));
		            }),
		            Label = Resources.AppResources.Edit
	            };
	            var information = new Controls.TaskBarItem
	            {
		            HorizontalOptions = LayoutOptions.Start,
		            Source = new Helpers.SvgImageResourceExtension { Source = "Resources.Images.ConfigurationItem.TaskBar.info.svg", ImageColor = ((Color) Xamarin.Forms.Application.Current.Resources["ElementBackground"]) }.ProvideValue(),
		            TapCommand = new Command(async () =>
		            {
			            // Loads every local row with this record id and the loop keeps the last
			            // one; with no match configItem stays a new, empty ConfigurationItem.
			            var records = SqlDbBase.Instance.GetTable<Models.BusinessObjects.Major.ConfigurationItem>().Where(x => x.BusObRecId == ReadResponse.BusObRecId).ToList();
			            var configItem = new Models.BusinessObjects.Major.ConfigurationItem(); 
			            foreach (var record in records)
			            {
				            configItem = record;
			            }
			            var template = SqlDbBase.Instance.DatabaseConnection.Table<TemplateResponse>().SingleOrDefault(x => x.BusObId == configItem.BusObId);
			            var readResponse = new ReadResponse
			            {
				            BusObId = configItem.BusObId,
				            BusObPublicId = configItem.BusObPublicId,
				            BusObRecId = configItem.BusObRecId,
				            Fields = template.Fields
			            };
			            foreach (var k in typeof(Models.BusinessObjects.Major.ConfigurationItem).GetProperties())
			            {
				            try
				            {
					            var value = k.GetValue(configItem);
					            if (value == null)
					            {
						            continue;
					            }
					            readResponse.SetFieldInformation(value.ToString(), k.Name);
				            }
				            catch (Exception e)
				            {
				            }
			            }

			            // The information popup is given only the record id of the row chosen
			            // above.
			            await PopupNavigation.Instance.PushAsync(new Views.ConfigurationItem.ConfigItemMoreInfoPopUp(configItem.BusObRecId));
		            }),
		            Label = Resources.AppResources.Information
	            };

	            // Zero spacing and centred layout options keep the two items side by side in the
	            // middle of the bar, with edit first.
	            var barItems = new StackLayout
	            {
		            HorizontalOptions = LayoutOptions.CenterAndExpand,
		            Orientation = StackOrientation.Horizontal,
		            Spacing = 0,
		            VerticalOptions = LayoutOptions.CenterAndExpand,
		            Children =
		            {
			            changeEdit,
			            information
		            }
	            };
	            return barItems;
            }
        }
    }
}
