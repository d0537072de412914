/*
 * Builds a popup that lists ten asset status rows and lets the user pick one for a configuration
 * item view model. Each row is a StatusItem whose tap handler writes a fixed status string into
 * the view model's AssetStatus. While the page is built, SetStatus reads the current AssetStatus
 * once and calls one state method, which enables or disables eight of the rows and colors them
 * from the application resources. SetStatus runs only from the constructor, after every row
 * exists, because each state method sets properties on the row fields directly.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using iService.Controls;
using iService.Models.ViewModels;

namespace iService.Views.ConfigurationItem
{
    /// <summary>
    /// Derives from the Rg.Plugins.Popup PopupPage, which supplies the IsAnimationEnabled and
    /// CloseWhenBackgroundIsClicked settings used in the constructor.
    /// </summary>
    public class ConfigItemStatusSelector : PopupPage
    {
        /// <summary>
        /// One field per status row. The order of these fields differs from the on-screen order,
        /// which is set only by the Children list of the stack layout further down.
        /// </summary>
        readonly StatusItem _active;
        readonly StatusItem _down;
        readonly StatusItem _ordered;
        readonly StatusItem _planned;
        readonly StatusItem _retired;
        readonly StatusItem _repair;
        readonly StatusItem _stolen;
        readonly StatusItem _testing;
        /// <summary>
        /// No state method touches _stock or _requested. In every case these two rows keep whatever
        /// enabled state and background StatusItem starts with.
        /// </summary>
        readonly StatusItem _stock;
        readonly StatusItem _requested;
        /// <summary>
        /// This view model receives the tapped status and also supplies the status that SetStatus
        /// reads. It is the page's binding context as well.
        /// </summary>
        readonly ConfigurationItemViewModel _configurationItemViewModel;
        public ConfigItemStatusSelector(ConfigurationItemViewModel configurationItemViewModel)
        {
            // The chained assignment stores the same view model in the field and in
            // BindingContext, so the bindings and the tap handlers work on one object.
            BindingContext = _configurationItemViewModel = configurationItemViewModel;
            // Each row's image comes from ConfigurationItem.StatusImage, called with the same
            // status string that its tap handler writes, plus the Primary and Secondary resource
            // colors. The label comes from the localized resources.
            _active = new StatusItem
            {
                Source = iService.Models.BusinessObjects.Major.ConfigurationItem.StatusImage("Active", (Color)Application.Current.Resources["Primary"], (Color)Application.Current.Resources["Secondary"]),
                Label = iService.Resources.AppResources.Active
            };

            // The handler ignores its sender and arguments and only overwrites AssetStatus. It
            // does not recolor the rows itself, so they stay as SetStatus left them.
            _active.OnItemTapped += (e, p) =>
            {
                _configurationItemViewModel.AssetStatus = "Active";
            };

            _down = new StatusItem
            {
                Source = iService.Models.BusinessObjects.Major.ConfigurationItem.StatusImage("Down", (Color)Application.Current.Resources["Primary"], (Color)Application.Current.Resources["Secondary"]),
                Label = iService.Resources.AppResources.Down
            };

            _down.OnItemTapped += (e, p) =>
            {
                _configurationItemViewModel.AssetStatus = "Down";
            };

            _ordered = new StatusItem
            {
                Source = iService.Models.BusinessObjects.Major.ConfigurationItem.StatusImage("Ordered", (Color)Application.Current.Resources["Primary"], (Color)Application.Current.Resources["Secondary"]),
                Label = iService.Resources.AppResources.Ordered
            };

            _ordered.OnItemTapped += (e, p) =>
            {
                _configurationItemViewModel.AssetStatus = "Ordered";
            };

            _planned = new StatusItem
            {
                Source = iService.Models.BusinessObjects.Major.ConfigurationItem.StatusImage("Planned", (Color)Application.Current.Resources["Primary"], (Color)Application.Current.Resources["Secondary"]),
                Label = iService.Resources.AppResources.Planned
            };

            _planned.OnItemTapped += (e, p) =>
            {
                _configurationItemViewModel.AssetStatus = "Planned";
            };

            // The tap writes "In Repair" rather than the shorter "Repair". SetStatus accepts both
            // spellings and sends either one to Repair.
            _repair = new StatusItem
            {
                Source = iService.Models.BusinessObjects.Major.ConfigurationItem.StatusImage("In Repair", (Color)Application.Current.Resources["Primary"], (Color)Application.Current.Resources["Secondary"]),
                Label = iService.Resources.AppResources.Repair
            };

            _repair.OnItemTapped += (e, p) =>
            {
                _configurationItemViewModel.AssetStatus = "In Repair";
            };

            // The combined "Stolen/MIA" string is used for the image, the tap value and the
            // SetStatus case alike, so all three must change together.
            _stolen = new StatusItem
            {
                Source = iService.Models.BusinessObjects.Major.ConfigurationItem.StatusImage("Stolen/MIA", (Color)Application.Current.Resources["Primary"], (Color)Application.Current.Resources["Secondary"]),
                Label = iService.Resources.AppResources.Stolen
            };

            _stolen.OnItemTapped += (e, p) =>
            {
                _configurationItemViewModel.AssetStatus = "Stolen/MIA";
            };

            // As with repair, the tap writes "In Testing", while SetStatus also accepts the
            // shorter "Testing".
            _testing = new StatusItem
            {
                Source = iService.Models.BusinessObjects.Major.ConfigurationItem.StatusImage("In Testing", (Color)Application.Current.Resources["Primary"], (Color)Application.Current.Resources["Secondary"]),
                Label = iService.Resources.AppResources.Testing
            };

            _testing.OnItemTapped += (e, p) =>
            {
                _configurationItemViewModel.AssetStatus = "In Testing";
            };

            _retired = new StatusItem
            {
                Source = iService.Models.BusinessObjects.Major.ConfigurationItem.StatusImage("Retired", (Color)Application.Current.Resources["Primary"], (Color)Application.Current.Resources["Secondary"]),
                Label = iService.Resources.AppResources.Retired
            };

            _retired.OnItemTapped += (e, p) =>
            {
                _configurationItemViewModel.AssetStatus = "Retired";
            };

            _requested = new StatusItem
            {
                Source = iService.Models.BusinessObjects.Major.ConfigurationItem.StatusImage("Requested", (Color)Application.Current.Resources["Primary"], (Color)Application.Current.Resources["Secondary"]),
                Label = iService.Resources.AppResources.Requested
            };

            _requested.OnItemTapped += (e, p) =>
            {
                _configurationItemViewModel.AssetStatus = "Requested";
            };

            // "In Stock" has no case in SetStatus. A view model that already holds it opens the
            // popup in the New layout.
            _stock = new StatusItem
            {
                Source = iService.Models.BusinessObjects.Major.ConfigurationItem.StatusImage("In Stock", (Color)Application.Current.Resources["Primary"], (Color)Application.Current.Resources["Secondary"]),
                Label = iService.Resources.AppResources.Stock
            };

            _stock.OnItemTapped += (e, p) =>
            {
                _configurationItemViewModel.AssetStatus = "In Stock";
            };

            // A half-unit-high bar in the LineColor resource. It is placed last in the list, so it
            // draws a rule under the final row.
            var lineSeperator = new BoxView { HeightRequest = .5, Color = (Color)Application.Current.Resources["LineColor"], HorizontalOptions = LayoutOptions.FillAndExpand };

            // The Children list here alone fixes the on-screen order. Spacing of 1 leaves a
            // one-unit gap between rows. This top margin adds to the scroll view's identical
            // margin below, so on iOS the first row starts about 160 units down, and about 80 on
            // other platforms.
            var statusSelector = new StackLayout
            {
                Children = { _active, _down, _ordered, _planned, _repair, _requested, _retired, _stolen, _testing, _stock, lineSeperator},
                BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1,
                Margin = Device.RuntimePlatform == "iOS" ? new Thickness(0, 80, 0, 0) : new Thickness(0, 40, 0, 0)
            };

            // On tablets the list is centered both ways instead of stretching across the screen.
            // The else branch only reassigns the values the initializer already set.
            if (Device.Idiom == TargetIdiom.Tablet) {
                statusSelector.HorizontalOptions = LayoutOptions.Center;
                statusSelector.VerticalOptions = LayoutOptions.Center;
            }
            else {
                statusSelector.HorizontalOptions = LayoutOptions.FillAndExpand;
                statusSelector.VerticalOptions = LayoutOptions.FillAndExpand;
            }
        

            
            // Wrapping the stack in a scroll view lets the ten rows and the rule scroll when they
            // are taller than the popup area.
            var scrollView = new ScrollView
            {
                Margin = Device.RuntimePlatform == "iOS" ? new Thickness(0, 80, 0, 0) : new Thickness(0, 40, 0, 0),
                Content = statusSelector
            };

            // Turns off the popup's open and close animation. The next line lets a tap on the
            // background outside the content dismiss the page.
            IsAnimationEnabled = false;
            CloseWhenBackgroundIsClicked = true;

            Content = scrollView;
            // This call must come after every row is created. Each state method sets properties on
            // the row fields and would hit null fields if it ran earlier.
            SetStatus();
        }

        /// <summary>
        /// Maps the current AssetStatus to one state method. Matching is exact and case-sensitive,
        /// so "active" or a value with a trailing space falls through to default. Null matches no
        /// case either and also lands on default, so an item with no status shows the New layout.
        /// </summary>
        void SetStatus() {
            switch(_configurationItemViewModel.AssetStatus) {
                case "Active":
                    Active();
                    return;
                case "Down":
                    Down();
                    return;
                case "Ordered":
                    Ordered();
                    return;
                case "Planned":
                    Planned();
                    return;
                // Two spellings share this branch: the short "Repair" and the "In Repair" value
                // that the tap handler writes.
                case "Repair":
                case "In Repair":
                    Repair();
                    return;
                case "Stolen/MIA":
                    Stolen();
                    return;
                // Same pattern as repair: "Testing" and the tapped "In Testing" both reach
                // Testing.
                case "Testing":
                case "In Testing":
                    Testing();
                    return;
                case "Retired":
                    Retired();
                    return;
                case "Requested":
                    Requested();
                    return;
                // Anything unmatched lands here, including null, "In Stock" and any unknown text.
                default :
                    New();
                    return;
            }
        }


        /// <summary>
        /// Layout for an item with no recognized status. Only Active and Down are enabled, on the
        /// ScreenBackground color, while the other six managed rows are disabled and shaded with
        /// LineColor. Retired is disabled with LineColor here and in every other state method.
        /// </summary>
        void New() {
            _active.IsEnabled = true;
            _active.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _down.IsEnabled = true;
            _down.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _ordered.IsEnabled = false;
            _ordered.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _planned.IsEnabled = false;
            _planned.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _repair.IsEnabled = false;
            _repair.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _stolen.IsEnabled = false;
            _stolen.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _testing.IsEnabled = false;
            _testing.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _retired.IsEnabled = false;
            _retired.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// With Active as the current status, the Active row itself is disabled and shown in
        /// Secondary. Down and Ordered are the only enabled choices, and the rest stay disabled in
        /// LineColor.
        /// </summary>
        void Active() {
            _active.IsEnabled = false;
            _active.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _down.IsEnabled = true;
            _down.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _ordered.IsEnabled = true;
            _ordered.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _planned.IsEnabled = false;
            _planned.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _repair.IsEnabled = false;
            _repair.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _stolen.IsEnabled = false;
            _stolen.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _testing.IsEnabled = false;
            _testing.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _retired.IsEnabled = false;
            _retired.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// From Down, the enabled choices are Active, Ordered and Repair. Ordered is enabled but
        /// keeps the LineColor shade, while Active and Repair use ScreenBackground.
        /// </summary>
        void Down() {
            _active.IsEnabled = true;
            _active.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _down.IsEnabled = false;
            _down.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _ordered.IsEnabled = true;
            _ordered.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _planned.IsEnabled = false;
            _planned.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _repair.IsEnabled = true;
            _repair.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _stolen.IsEnabled = false;
            _stolen.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _testing.IsEnabled = false;
            _testing.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _retired.IsEnabled = false;
            _retired.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// From Ordered, only Down and Planned are enabled. Active and Ordered itself are both
        /// disabled and shown in Secondary.
        /// </summary>
        void Ordered() {
            _active.IsEnabled = false;
            _active.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _down.IsEnabled = true;
            _down.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _ordered.IsEnabled = false;
            _ordered.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _planned.IsEnabled = true;
            _planned.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _repair.IsEnabled = false;
            _repair.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _stolen.IsEnabled = false;
            _stolen.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _testing.IsEnabled = false;
            _testing.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _retired.IsEnabled = false;
            _retired.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// From Planned, the enabled rows are Planned itself and Repair. Planned is the only
        /// enabled row in any state method that is colored Secondary. Active, Down and Ordered are
        /// disabled in Secondary.
        /// </summary>
        void Planned() {
            _active.IsEnabled = false;
            _active.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _down.IsEnabled = false;
            _down.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _ordered.IsEnabled = false;
            _ordered.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _planned.IsEnabled = true;
            _planned.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _repair.IsEnabled = true;
            _repair.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _stolen.IsEnabled = false;
            _stolen.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _testing.IsEnabled = false;
            _testing.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _retired.IsEnabled = false;
            _retired.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// Reached for "Repair" or "In Repair". The five rows from Active through Repair are
        /// disabled in Secondary, and Stolen and Testing are the only enabled choices.
        /// </summary>
        void Repair() {
            _active.IsEnabled = false;
            _active.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _down.IsEnabled = false;
            _down.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _ordered.IsEnabled = false;
            _ordered.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _planned.IsEnabled = false;
            _planned.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _repair.IsEnabled = false;
            _repair.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _stolen.IsEnabled = true;
            _stolen.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _testing.IsEnabled = true;
            _testing.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _retired.IsEnabled = false;
            _retired.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// From Stolen/MIA, the enabled rows are Active, Down and Testing. Stolen itself is
        /// disabled in Secondary, and the rest are disabled in LineColor.
        /// </summary>
        void Stolen() {
            _active.IsEnabled = true;
            _active.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _down.IsEnabled = true;
            _down.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _ordered.IsEnabled = false;
            _ordered.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _planned.IsEnabled = false;
            _planned.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _repair.IsEnabled = false;
            _repair.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
            _stolen.IsEnabled = false;
            _stolen.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _testing.IsEnabled = true;
            _testing.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
            _retired.IsEnabled = false;
            _retired.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// Reached for "Testing" or "In Testing". All eight managed rows are disabled: seven in
        /// Secondary and Retired in LineColor. Only the unmanaged Requested and Stock rows keep
        /// their default state.
        /// </summary>
        void Testing() {
            _active.IsEnabled = false;
            _active.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _down.IsEnabled = false;
            _down.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _ordered.IsEnabled = false;
            _ordered.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _planned.IsEnabled = false;
            _planned.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _repair.IsEnabled = false;
            _repair.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _stolen.IsEnabled = false;
            _stolen.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _testing.IsEnabled = false;
            _testing.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _retired.IsEnabled = false;
            _retired.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// Gives the same result as Testing and Requested: every managed row is disabled, and
        /// Retired is the only one in LineColor.
        /// </summary>
        void Retired() {
            _active.IsEnabled = false;
            _active.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _down.IsEnabled = false;
            _down.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _ordered.IsEnabled = false;
            _ordered.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _planned.IsEnabled = false;
            _planned.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _repair.IsEnabled = false;
            _repair.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _stolen.IsEnabled = false;
            _stolen.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _testing.IsEnabled = false;
            _testing.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _retired.IsEnabled = false;
            _retired.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }

        /// <summary>
        /// Sets the same values as Retired. An exact "Requested" status lands here, and the
        /// Requested and Stock rows are left untouched.
        /// </summary>
        void Requested() {
            _active.IsEnabled = false;
            _active.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _down.IsEnabled = false;
            _down.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _ordered.IsEnabled = false;
            _ordered.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _planned.IsEnabled = false;
            _planned.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _repair.IsEnabled = false;
            _repair.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _stolen.IsEnabled = false;
            _stolen.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _testing.IsEnabled = false;
            _testing.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
            _retired.IsEnabled = false;
            _retired.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
        }
    }
}
