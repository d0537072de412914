/*
 * Shared base for the app's view models, giving them connectivity status, toolbar and task bar
 * views, and commands that act on the record held in ReadResponse. The constructor hooks
 * Connectivity.ConnectivityChanged and runs the handler once, so Connection and ConnectionColor
 * have values before any change event arrives. The attachment and signature commands open pickers
 * or popups, receive an AttachmentsModel back through MessagingCenter, and pass it to
 * StoreAndUploadAttachmentModel, which derived classes may override. OpenAttachment, OpenSignature
 * and Attachments dereference ReadResponse, so a subclass must assign it first; OneSteps and
 * ViewHtml use null-conditional access.
 */
using iService.Connector.Model;
using iService.Enum;
using iService.Models.BusinessObjects.Major;
using iService.Resources;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Views;
using iService.Views.Attachment;
using iService.Views.Dialogs.Services.Implementation;
using iService.Views.OneSteps;
using iService.Views.Popup;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using ActivityPopup = iService.Views.Popup.ActivityPopup;
using Task = System.Threading.Tasks.Task;

namespace iService.Models.ViewModels
{
	public abstract class ViewModelBase : BaseViewModel
    {
        #region Constructor
        protected ViewModelBase() 
		{
			Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
			// Calling the handler directly with the current state seeds the status; the sender is
			// a throwaway object because the handler never reads it.
			Connectivity_ConnectivityChanged(new object(), new ConnectivityChangedEventArgs(Connectivity.NetworkAccess, Connectivity.ConnectionProfiles));
		}
        #endregion

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
	        // NetworkAccess is reread rather than taken from e; anything short of full Internet
	        // access counts as offline. Online text ends with the last connection profile, e.g.
	        // "WiFi".
	        Connection = Connectivity.NetworkAccess == NetworkAccess.Internet ? $"{AppResources.OnlineVia} {e.ConnectionProfiles.LastOrDefault()}" : AppResources.Offline;
	        ConnectionColor = Connectivity.NetworkAccess == NetworkAccess.Internet ? Color.LimeGreen : Color.Red;
        }

		#region Protected/Intenal Properties
		/// <summary>
		/// Record the commands below operate on; derived view models assign it.
		/// </summary>
		protected internal ReadResponse ReadResponse;
		protected internal virtual string JournalsRelationshipName { get; set; }
		#endregion


        public virtual ImageSource IconStatus => null;

        #region CommonAssets
        public ContentView ToolBar => new ToolBar(this);
		/// <summary>
		/// Type name of whichever selected object matches the current user type; ExecuteViewHtml
		/// builds the same string for its tab title.
		/// </summary>
		public string ObjectType => StaticData.Instance.Type == UserType.User
			? $"{StaticData.Instance.UserSelectLanneviaObjects.GetType().Name}"
			: $"{StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name}";
		public ContentView TaskBar => new TaskBar(this);
		#endregion

		#region Public Properties
		/// <summary>
		/// Relies on Shell.Current, so it works only inside a Shell app; each tap flips the flyout
		/// between open and closed.
		/// </summary>
		public ICommand Tapped => new Command(() => Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented);

		private string _connection;
		public string Connection
		{
			get => _connection;
            set
            {
                _connection = value;
                OnPropertyChanged(nameof(Connection));
            }
		}
		
		private Color _connectionColor;
		public Color ConnectionColor
		{
			get => _connectionColor;
            set
            {
                _connectionColor = value;
                OnPropertyChanged(nameof(ConnectionColor));
            }
        }
        private bool _statusIconVisible;
        public bool StatusIconVisible
        {
            get { return _statusIconVisible; }
            set 
            {
                _statusIconVisible = value;
                OnPropertyChanged(nameof(StatusIconVisible));
            } 
        }

		#endregion

		#region Commands
		public ICommand OpenAttachment => new Command(async () =>
        {
            // Unsubscribe in case nothing happens 
            var diag = await new DialogService().ShowConfirmationDialogAsync(AppResources.Attachments, string.Empty, AppResources.UseCamera, AppResources.AddFiles).ConfigureAwait(false);
            // Built only to run its photo or file handler; the picked attachment arrives on the
            // "Attachment" channel, not as a return value.
            var addAttachment = new AddAttachment(ReadResponse.BusObId, ReadResponse.BusObRecId);

            // Clearing an earlier subscription first stops a repeated open from stacking a second
            // handler on the same fixed key.
            MessagingCenter.Unsubscribe<AttachmentsModel>(this, "Attachment");
            MessagingCenter.Subscribe<AttachmentsModel>(this, "Attachment", messageSender =>
            {
                // A reply with a null Body is discarded but still ends the subscription.
                if (messageSender.Body != null)
                    StoreAndUploadAttachmentModel(messageSender);
                MessagingCenter.Unsubscribe<AttachmentsModel>(this, "Attachment");
            }, null);

            // A true result from the dialog runs the photo handler, false the file chooser.
            if (diag)
                addAttachment.TakePhoto_OnClicked(null, null);
            else
                addAttachment.ChooseAttachment_OnClicked(null, null);
        });

        public ICommand StoreAndUploadReadResponse => new Command(async () =>
        {
            // Builds an update model from the current ReadResponse and hands it to LanneviaUpload.
            await new LanneviaUpload().UploadBusinessObject(LanneviaUpload.CreateBusinessObjectUploadModel(ReadResponse, UploadType.Update));
        });
        
        internal virtual void StoreAndUploadAttachmentModel(AttachmentsModel attachmentsModel)
        {
            // In the user list mode the upload is handed to LanneviaUpload with no progress popup.
            if (StaticData.Instance.Type == UserType.User)
            {
                var lanneviaUpload = new LanneviaUpload();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await lanneviaUpload.UploadAttachment(attachmentsModel);
                });
                return;
            }

            // Other modes show an ActivityPopup with an uploading message while the attachment
            // goes straight to the API on a background task.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var page = new ActivityPopup();
                await PopupNavigation.Instance.PushAsync(page);
                ActivityPopupViewModel.Instance.Message = $"{AppResources.Uploading} Attachment";
                try
                {
                    using (var tokenSource = new CancellationTokenSource())
                    {
                        var task = Task.Factory.StartNew(() =>
                        {
                            LanneviaBusinessObjectApi.Instance.BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(attachmentsModel.Body, attachmentsModel.FileName,
                                attachmentsModel.BusObId, attachmentsModel.BusObRecId,
                                attachmentsModel.Offset, attachmentsModel.TotalSize,
                                attachmentsModel.AttachmentId, attachmentsModel.DisplayText,
                                true);
                        }, tokenSource.Token);
                        // Waits for the upload task; a fault it raised surfaces at the await below
                        // and is shown by the catch block.
                        if (await Task.WhenAny(task) != task)
                        {
                            tokenSource.Cancel();
                            task.Wait(tokenSource.Token);
                        }
                        await task;
                    }
                }
                catch (Exception e)
                {
                    Display.DisplayMessage("Attachment Error", e.Message, "OK");
                }
                finally
                {
                    // Removing the popup in finally clears it whether the upload succeeded or
                    // threw.
                    await PopupNavigation.Instance.RemovePageAsync(page).ConfigureAwait(false);
                }
            });
        }

        public ICommand OpenSignature => new Command(async () =>
        {
            // A GUID key made per call and handed to SignaturePopup routes the drawn signature
            // back to this view model only.
            var messageCenterKey = Guid.NewGuid().ToString();
            MessagingCenter.Subscribe<AttachmentsModel>(this, messageCenterKey, messageSender =>
            {
                // drawn sign
                if (messageSender != null)
                    StoreAndUploadAttachmentModel(messageSender);
                // Unsubscribing after the first message means each popup delivers at most one
                // signature.
                MessagingCenter.Unsubscribe<AttachmentsModel>(this, messageCenterKey);
            }, null);

            await PopupNavigation.Instance.PushAsync(new SignaturePopup(ReadResponse.BusObId, ReadResponse.BusObRecId, ReadResponse.BusObPublicId, messageCenterKey)).ConfigureAwait(false);
        });

	    public ICommand Attachments => new Command(async () =>
	    {
		    await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Attachments", new Attachments(ReadResponse)));
	    });

        public ICommand OneSteps => new Command(async () =>
        {
            // If we've kept the list from earlier and now the connection fails, we don't want to run one steps
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Display.DisplayMessage(AppResources.Connection_Error, AppResources.CannotRunOneSteps, AppResources.OK);
                return;
            }

            await PopupNavigation.Instance.PushAsync(new OneStepList(ReadResponse?.BusObRecId, ReadResponse?.BusObId));
        });

        public ICommand Close => new Command(async () =>
        {
            try
            {
                // Pops only when a popup is open; any exception from PopAsync is swallowed, so the
                // command does not throw.
                if (PopupNavigation.Instance.PopupStack.Any())
                    await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception) { }
        });

        public ICommand ViewHtml =>
            new Command<string>(ExecuteViewHtml);

        public async void ExecuteViewHtml(string fieldName)
        {
            // A null or empty field name opens nothing.
            if (string.IsNullOrEmpty(fieldName))
                return;

            var customerOrUser = StaticData.Instance.Type == UserType.User ? 
                $"{StaticData.Instance.UserSelectLanneviaObjects.GetType().Name}" : $"{StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name}";
            
            // Example: type name "Incident", public id "1001" and field "Description" give the
            // title "Incident 1001 Description".
            var tabName = $"{customerOrUser} {ReadResponse?.BusObPublicId} {fieldName}";

            // SingleOrDefault throws if two fields share the name. Html is preferred; when it is
            // empty, the plain Value is used with each Environment.NewLine turned into <br> so
            // line breaks show in the web view.
            var html =
                 ReadResponse?.Fields?.SingleOrDefault(x => x.Name == fieldName)?.Html;
            
            if (string.IsNullOrEmpty(html))
                html = ReadResponse?.Fields?.SingleOrDefault(x => x.Name == fieldName)?.Value?.Replace(Environment.NewLine, "<br>");

            // The page opens even when no field matched, with Html left null.
            await PopupNavigation.Instance.PushAsync(new HtmlView(tabName, new HtmlWebViewSource { Html = html }));
        }

		#endregion
    }
}
