/*
 * Shows a pop-up list of four work-order statuses and lets the user move the shared
 * WorkOrderViewModel between them. The constructor builds one StatusItem per status and wires tap
 * handlers that write Status straight to the view model; the In Progress handler also clears the
 * pending and closure fields. It then stacks the items above a divider and calls SetStatus last.
 * SetStatus reads the status once and calls one of six helpers that set which rows can be tapped
 * and how each is tinted. Nothing in this class recomputes the rows after a tap.
 */
using System;
using iService.Controls;
using iService.Models;
using iService.Resources;
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using iService.Models.BusinessObjects.Major;

namespace iService.Views.WorkOrder
{
    /// <inheritdoc />
    /// <summary>
    /// Service request status selector
    /// </summary>
    public class WorkOrderStatusSelector : PopupPage
    {
        /// <summary>
        /// One row per status. Each helper sets IsEnabled and BackgroundColor on all four, so
        /// adding a row means updating all six helpers.
        /// </summary>
        private readonly StatusItem _new;
        private readonly StatusItem _progress;
        private readonly StatusItem _pend;
        private readonly StatusItem _complete;

        /// <summary>
        /// The caller passes this view model in, and taps change it in place, so the caller sees
        /// the new Status without the pop-up returning a result.
        /// </summary>
        private readonly WorkOrderViewModel _incidentViewModel;

        public WorkOrderStatusSelector(WorkOrderViewModel workOrderViewModel)
        {
            _incidentViewModel = workOrderViewModel;

            // No tap handler is attached to this row here, so tapping it writes nothing to the
            // view model from this class, even when PreResolve enables it.
            _new = new StatusItem
            {
                Source = Models.BusinessObjects.Major.WorkOrder.StatusImage("New", (Color)Application.Current.Resources["Primary"],
                    (Color)Application.Current.Resources["Secondary"]),
                Label = "New"
            };

            _progress = new StatusItem
            {
                Source = Models.BusinessObjects.Major.WorkOrder.StatusImage("In Progress", (Color)Application.Current.Resources["Primary"],
                    (Color)Application.Current.Resources["Secondary"]),
                Label = AppResources.InProgress
            };
            _progress.OnItemTapped += (e, p) =>
            {
                // When the status is "PrePend" or "PreResolve", tapping progress only closes the
                // pop-up and leaves the status and the pending and closure fields unchanged. Any
                // other status moves to "In Progress" and clears them.
                if (_incidentViewModel.Status != "PrePend" && _incidentViewModel.Status != "PreResolve")
                {
                    // Only this branch clears the pending and closure fields, and it does not pop
                    // the page itself.
                    _incidentViewModel.Status = "In Progress";
                    _incidentViewModel.PendingReason = string.Empty;
                    _incidentViewModel.ClosedDescription = string.Empty;
                    _incidentViewModel.CauseCode = string.Empty;
                }
                else
                {
                    // The pop is marshalled to the main thread because it changes the UI.
                    // ConfigureAwait(false) only affects code after the await, and there is none.
                    Device.BeginInvokeOnMainThread(async () => await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(false));
                }
            };

            _pend = new StatusItem
            {
                Source = Models.BusinessObjects.Major.WorkOrder.StatusImage("Pending", (Color)Application.Current.Resources["Primary"],
                    (Color)Application.Current.Resources["Secondary"]),
                Label = AppResources.Pending
            };
            _pend.OnItemTapped += (e, p) =>
            {
                // Pending is staged as "PrePend", not "Pending". From "PrePend", tapping the
                // progress row only closes the pop-up and does not change the status back.
                _incidentViewModel.Status = "PrePend";
            };

            _complete = new StatusItem
            {
                Source = Models.BusinessObjects.Major.WorkOrder.StatusImage("Work Complete", (Color)Application.Current.Resources["Primary"],
                    (Color)Application.Current.Resources["Secondary"]),
                Label = AppResources.Completed
            };
            _complete.OnItemTapped += (e, p) =>
            {
                // Completion is staged as "PreResolve". Only "Work Complete" and "Closed" lock every item.
                _incidentViewModel.Status = "PreResolve";
            };


            // Half-unit divider drawn under the last row.
            var lineBoxView = new BoxView
            {
                HeightRequest = 0.5,
                Color = (Color)Application.Current.Resources["LineColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            // The order of Children sets the on-screen order, top to bottom. The top margin is 80
            // on iOS and 40 on other platforms.
            var layout = new StackLayout
            {
                Children =
                {
                    _new,
                    _progress,
                    _pend,
                    _complete,
                    lineBoxView
                },
                BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1,
                Margin = Device.RuntimePlatform == "iOS"
                    ? new Thickness(0, 80, 0, 0)
                    : new Thickness(0, 40, 0, 0)
            };

            // On tablets the list is centred at its natural size. The else branch repeats the
            // values already set in the initializer.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                layout.HorizontalOptions = LayoutOptions.Center;
                layout.VerticalOptions = LayoutOptions.Center;
            }
            else
            {
                layout.HorizontalOptions = LayoutOptions.FillAndExpand;
                layout.VerticalOptions = LayoutOptions.FillAndExpand;
            }

            // INSTANCE VARIABLES
            IsAnimationEnabled = false;
            // A tap outside the list dismisses the pop-up, and this class writes nothing to the
            // view model when that happens.
            CloseWhenBackgroundIsClicked = true;

            // AGGREGATION
            Content = layout;

            //Set the status
            SetStatus();
        }

        /// <summary>
        /// Must run after all four rows exist, which is why the constructor calls it last. Example:
        /// Status "In Progress" goes to Progress(), which greys out New, marks Progress as current,
        /// and enables Pending and Complete.
        /// </summary>
        private void SetStatus()
        {
            // Status strings must match these cases exactly. Any value not listed, including null
            // or empty, falls to the default and is shown as "New". "Closed" locks every item, as
            // "Work Complete" does.
            switch (_incidentViewModel.Status)
            {
                case "In Progress":
                    Progress();
                    break;
                case "Pending":
                    Pend();
                    break;
                case "PrePend":
                    PrePend();
                    break;
                case "Work Complete":
                    Resolve();
                    break;
                case "PreResolve":
                    PreResolve();
                    break;
                case "Closed":
                    Resolve();
                    break;
                default:
                    New();
                    break;
            }
        }

        /// <summary>
        /// In every helper, the current status row is disabled and tinted Secondary. Tappable rows
        /// mostly get ScreenBackground and locked rows get LineColor. From New, only In Progress
        /// can be chosen.
        /// </summary>
        private void New()
        {
            _new.IsEnabled = false;
            _new.BackgroundColor = (Color)Application.Current.Resources["Secondary"];

            _progress.IsEnabled = true;
            _progress.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

            _complete.IsEnabled = false;
            _complete.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        private void Progress()
        {
            _new.IsEnabled = false;
            _new.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = false;
            _progress.BackgroundColor = (Color)Application.Current.Resources["Secondary"];

            _pend.IsEnabled = true;
            _pend.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

            _complete.IsEnabled = true;
            _complete.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
        }

        /// <summary>
        /// Pending allows only a move back to In Progress. PrePend differs by also enabling
        /// Complete.
        /// </summary>
        private void Pend()
        {
            _new.IsEnabled = false;
            _new.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = true;
            _progress.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Color)Application.Current.Resources["Secondary"];

            _complete.IsEnabled = false;
            _complete.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        private void PrePend()
        {
            _new.IsEnabled = false;
            _new.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = true;
            _progress.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Color)Application.Current.Resources["Secondary"];

            _complete.IsEnabled = true;
            _complete.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
        }

        /// <summary>
        /// Shared by "Work Complete" and "Closed". Every row is disabled, and Complete is tinted as
        /// the current row.
        /// </summary>
        private void Resolve()
        {
            _new.IsEnabled = false;
            _new.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = false;
            _progress.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

            _pend.IsEnabled = false;
            _pend.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

            _complete.IsEnabled = false;
            _complete.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
        }

        /// <summary>
        /// Every row except Complete is enabled here. New is enabled but tinted LineColor, the same
        /// colour locked rows get elsewhere.
        /// </summary>
        private void PreResolve()
        {
            _new.IsEnabled = true;
            _new.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

            _progress.IsEnabled = true;
            _progress.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

            _pend.IsEnabled = true;
            _pend.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

            _complete.IsEnabled = false;
            _complete.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
        }
    }
}
