/*
 * Shows a popup list of seven incident status choices and writes the one tapped straight into the
 * IncidentViewModel passed in by the caller. The constructor builds each StatusItem with an image,
 * a label and a tap handler, then stacks them in a scroll view. It ends by calling SetStatus,
 * which reads the view model's current status and picks one helper to set every item's enabled
 * state and colour. The tap handlers only change the view model and never call SetStatus again, so
 * the items keep the state they had when the popup was built. The Pending and Resolved taps store
 * the interim values "PrePend" and "PreResolve", not the final "Pending" and "Resolved".
 */
using iService.Controls;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Linq;
using Xamarin.Forms;

namespace iService.Views.Incidents
{
    /// <summary>
    /// Popup page from Rg.Plugins.Popup whose item states depend only on the status held by the
    /// view model when it is constructed.
    /// </summary>
    public class IncidentStatusSelector : PopupPage
    {
        /// <summary>
        /// One field per selectable status, kept so the SetStatus helpers can switch each item's
        /// IsEnabled and BackgroundColor after layout.
        /// </summary>
        private readonly StatusItem _site;
        private readonly StatusItem _remote;
        private readonly StatusItem _drive;
        private readonly StatusItem _arrive;
        private readonly StatusItem _progress;
        private readonly StatusItem _pend;
        private readonly StatusItem _resolve;
        /// <summary>
        /// The caller's view model instance; every tap handler writes to it directly, so the caller
        /// sees the new status without any return value.
        /// </summary>
        private readonly IncidentViewModel _incidentViewModel;

        public IncidentStatusSelector(IncidentViewModel incidentViewModel)
        {
            _incidentViewModel = incidentViewModel;

            // The status string passed to StatusImage must match the one written to Status below
            // and the case labels in SetStatus, or the image, the stored value and the lock-out
            // rules drift apart.
            _site = new StatusItem { Source = Incident.StatusImage("Accept on Site", ((Xamarin.Forms.Color)Application.Current.Resources["Primary"]), ((Xamarin.Forms.Color)Application.Current.Resources["Secondary"])), Label = AppResources.AcceptOnSite };
            // Accepting on site restarts the work, so pending and close details from an earlier
            // pass are blanked rather than carried onto the fresh acceptance.
            _site.OnItemTapped += (e, p) =>
            {
                _incidentViewModel.Status = "Accept on Site";
                _incidentViewModel.PendingDescription = string.Empty;
                _incidentViewModel.PendingReason = string.Empty;
                _incidentViewModel.CloseDescription = string.Empty;
                _incidentViewModel.Cause = string.Empty;

            };

            // Same field clearing as the on-site item, so the two acceptance paths leave the view
            // model in matching shape apart from the status text.
            _remote = new StatusItem { Source = Incident.StatusImage("Accept Remote", ((Xamarin.Forms.Color)Application.Current.Resources["Primary"]), ((Xamarin.Forms.Color)Application.Current.Resources["Secondary"])), Label = AppResources.AcceptRemote };
            _remote.OnItemTapped += (e, p) =>
            {
                _incidentViewModel.Status = "Accept Remote";
                _incidentViewModel.PendingDescription = string.Empty;
                _incidentViewModel.PendingReason = string.Empty;
                _incidentViewModel.CloseDescription = string.Empty;
                _incidentViewModel.Cause = string.Empty;

            };

            _drive = new StatusItem { Source = Incident.StatusImage("Drive to Site", ((Xamarin.Forms.Color)Application.Current.Resources["Primary"]), ((Xamarin.Forms.Color)Application.Current.Resources["Secondary"])), Label = AppResources.DriveToSite };
            // Only the status changes here; pending, close and cause fields keep whatever they
            // held.
            _drive.OnItemTapped += (e, p) =>
            {
                _incidentViewModel.Status = "Drive to Site";
            };

            _arrive = new StatusItem { Source = Incident.StatusImage("Arrive on Site", ((Xamarin.Forms.Color)Application.Current.Resources["Primary"]), ((Xamarin.Forms.Color)Application.Current.Resources["Secondary"])), Label = AppResources.ArriveOnSite };
            _arrive.OnItemTapped += (e, p) =>
            {
                _incidentViewModel.Status = "Arrive on Site";
            };

            _progress = new StatusItem { Source = Incident.StatusImage("In Progress", ((Xamarin.Forms.Color)Application.Current.Resources["Primary"]), ((Xamarin.Forms.Color)Application.Current.Resources["Secondary"])), Label = AppResources.InProgress };
            // From a popup opened while the status is "PrePend" or "PreResolve", this item is
            // enabled as a way back out, and the status is left as it is.
            _progress.OnItemTapped += (sender, args) =>
            {
                //Do not automatically transition from Pend or Resolve through to In progress.
                if (_incidentViewModel.Status == "PrePend" || _incidentViewModel.Status == "PreResolve")
                {
                    // The pop runs through BeginInvokeOnMainThread because popup navigation
                    // touches the UI; the tap handler returns at once and the pop happens later.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        //If there is a popup page on the stack, remove it.
                        if (PopupNavigation.Instance.PopupStack.Any())
                        {
                            await PopupNavigation.Instance.PopAsync().ConfigureAwait(false);
                        }
                    });
                }
                else
                {
                    // Reached from "Accept Remote" or "Arrive on Site", the only statuses besides
                    // the two interim ones whose helpers enable this item.
                    _incidentViewModel.Status = "In Progress";
                }
            };

            _pend = new StatusItem { Source = Incident.StatusImage("Pending", ((Xamarin.Forms.Color)Application.Current.Resources["Primary"]), ((Xamarin.Forms.Color)Application.Current.Resources["Secondary"])), Label = AppResources.Pending };
            _pend.OnItemTapped += (e, p) =>
            {
                // "PrePend" marks a pending choice not yet confirmed; SetStatus maps it to
                // PrePend(), a separate layout from the final "Pending".
                _incidentViewModel.Status = "PrePend";
            };

            _resolve = new StatusItem { Source = Incident.StatusImage("Resolved", ((Xamarin.Forms.Color)Application.Current.Resources["Primary"]), ((Xamarin.Forms.Color)Application.Current.Resources["Secondary"])), Label = AppResources.Resolved };
            _resolve.OnItemTapped += (e, p) =>
            {
                // "PreResolve" is likewise an interim value, handled by PreResolve() rather than
                // Resolve().
                _incidentViewModel.Status = "PreResolve";
            };

            // Half-height divider placed after the last item to close off the list.
            BoxView line = new BoxView
            {
                HeightRequest = 0.5,
                Color = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout selStack = new StackLayout
            {
                Children = { _site, _remote, _drive, _arrive, _progress, _pend, _resolve, line },
                BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1
            };

            // Tablets centre the list instead of filling the screen, so the items keep their
            // natural width.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                selStack.HorizontalOptions = LayoutOptions.Center;
                selStack.VerticalOptions = LayoutOptions.Center;
            }
            else
            {
                selStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                selStack.VerticalOptions = LayoutOptions.FillAndExpand;
            }
            // The top margin is 80 on iOS and 40 elsewhere, pushing the list below the top of the
            // screen.
            ScrollView scroll = new ScrollView()
            {
                Margin = Device.RuntimePlatform == "iOS"
                    ? new Thickness(0, 80, 0, 0)
                    : new Thickness(0, 40, 0, 0),
                Content = selStack,
            };

            // Tapping outside the list closes the popup with no status change, because only the
            // tap handlers write to the view model.
            IsAnimationEnabled = false;
            CloseWhenBackgroundIsClicked = true;
            Content = scroll;

            //Disable status buttons as needed depending on incident status.
            SetStatus();
        }

        /// <summary>
        /// Routes the current status string to one layout helper. Matching is exact and
        /// case-sensitive; for example "in progress" in lower case falls to the default branch.
        /// </summary>
        private void SetStatus()
        {
            switch (_incidentViewModel.Status)
            {
                case "Accept on Site":
                    OnSite();
                    break;
                case "Accept Remote":
                    Remote();
                    break;
                case "Drive to Site":
                    Drive();
                    break;
                case "Arrive on Site":
                    Arrive();
                    break;
                case "In Progress":
                    Progress();
                    break;
                case "Pending":
                    Pend();
                    break;
                case "PrePend":
                    PrePend();
                    break;
                case "Resolved":
                    Resolve();
                    break;
                case "PreResolve":
                    PreResolve();
                    break;
                // A closed ticket locks every item, as a resolved one does.
                case "Closed":
                    Resolve();
                    break;
                // Null, empty or unrecognised statuses, such as a newly created incident, get the
                // New() layout.
                default:
                    New();
                    break;
            }
        }

        /// <summary>
        /// Only the two acceptance items are enabled, so a new incident must first be accepted on
        /// site or remotely.
        /// </summary>
        private void New()
        {
            _site.IsEnabled = true;
            _site.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _remote.IsEnabled = true;
            _remote.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _drive.IsEnabled = false;
            _drive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _arrive.IsEnabled = false;
            _arrive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = false;
            _progress.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _resolve.IsEnabled = false;
            _resolve.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// After an on-site acceptance, the user can switch to remote or start driving. Site itself
        /// is disabled and marked with Secondary, the colour each helper gives the item matching
        /// the current status.
        /// </summary>
        private void OnSite()
        {
            _site.IsEnabled = false;
            _site.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["Secondary"];

            _remote.IsEnabled = true;
            _remote.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _drive.IsEnabled = true;
            _drive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _arrive.IsEnabled = false;
            _arrive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = false;
            _progress.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _resolve.IsEnabled = false;
            _resolve.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// Remote acceptance can go straight to In Progress with no drive or arrive step, or switch
        /// back to on-site acceptance.
        /// </summary>
        private void Remote()
        {
            _site.IsEnabled = true;
            _site.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _remote.IsEnabled = false;
            _remote.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["Secondary"];

            _drive.IsEnabled = true;
            _drive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _arrive.IsEnabled = false;
            _arrive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = true;
            _progress.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _resolve.IsEnabled = false;
            _resolve.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// While driving, Arrive on Site is the forward step. For example, tapping it here stores
        /// "Arrive on Site", and the next popup opens with the Arrive() layout.
        /// </summary>
        private void Drive()
        {
            _site.IsEnabled = false;
            _site.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _remote.IsEnabled = true;
            _remote.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _drive.IsEnabled = false;
            _drive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["Secondary"];

            _arrive.IsEnabled = true;
            _arrive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _progress.IsEnabled = false;
            _progress.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _resolve.IsEnabled = false;
            _resolve.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// Once on site, only In Progress moves forward; Arrive stays enabled and highlighted as
        /// the current step.
        /// </summary>
        private void Arrive()
        {
            _site.IsEnabled = false;
            _site.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _remote.IsEnabled = false;
            _remote.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _drive.IsEnabled = false;
            _drive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _arrive.IsEnabled = true;
            _arrive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["Secondary"];

            _progress.IsEnabled = true;
            _progress.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _resolve.IsEnabled = false;
            _resolve.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// While in progress, the only choices are Pending and Resolved, which write the interim
        /// "PrePend" and "PreResolve" values.
        /// </summary>
        private void Progress()
        {
            _site.IsEnabled = false;
            _site.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _remote.IsEnabled = false;
            _remote.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _drive.IsEnabled = false;
            _drive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _arrive.IsEnabled = false;
            _arrive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = false;
            _progress.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["Secondary"];

            _pend.IsEnabled = true;
            _pend.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _resolve.IsEnabled = true;
            _resolve.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];
        }

        /// <summary>
        /// A confirmed pending incident can be picked up again only by a new acceptance, whose tap
        /// handler clears the pending description and reason.
        /// </summary>
        private void Pend()
        {
            _site.IsEnabled = true;
            _site.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _remote.IsEnabled = true;
            _remote.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _drive.IsEnabled = false;
            _drive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _arrive.IsEnabled = false;
            _arrive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = false;
            _progress.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["Secondary"];

            _resolve.IsEnabled = false;
            _resolve.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// For an unconfirmed pending choice, Pending is highlighted and both Resolved and In
        /// Progress stay enabled. Tapping In Progress here dismisses the top popup and keeps
        /// "PrePend".
        /// </summary>
        private void PrePend()
        {
            _site.IsEnabled = true;
            _site.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _remote.IsEnabled = true;
            _remote.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _drive.IsEnabled = false;
            _drive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _arrive.IsEnabled = false;
            _arrive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = true;
            _progress.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _pend.IsEnabled = true;
            _pend.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["Secondary"];

            _resolve.IsEnabled = true;
            _resolve.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];
        }

        /// <summary>
        /// Resolved, and Closed through the same case in SetStatus, disable all seven items and
        /// leave only Resolved highlighted.
        /// </summary>
        private void Resolve()
        {
            _site.IsEnabled = false;
            _site.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _remote.IsEnabled = false;
            _remote.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _drive.IsEnabled = false;
            _drive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _arrive.IsEnabled = false;
            _arrive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = false;
            _progress.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _resolve.IsEnabled = false;
            _resolve.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["Secondary"];
        }

        /// <summary>
        /// For an unconfirmed resolution, Resolved is highlighted but disabled. Pending can still
        /// be chosen, and In Progress dismisses the top popup and keeps "PreResolve".
        /// </summary>
        private void PreResolve()
        {
            _site.IsEnabled = false;
            _site.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _remote.IsEnabled = false;
            _remote.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _drive.IsEnabled = false;
            _drive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _arrive.IsEnabled = false;
            _arrive.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = true;
            _progress.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _pend.IsEnabled = true;
            _pend.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ScreenBackground"];

            _resolve.IsEnabled = false;
            _resolve.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["Secondary"];
        }
    }
}
