/*
 * Supplies the customer settings list: three rows for language, dark mode and about, each with a
 * theme-coloured icon and a command. UiMode is derived from the stored theme setting at
 * construction and after each theme change, and the dark mode row uses it as its label. Tapping a
 * row runs its command through ItemClicked; the dark mode command cycles the stored theme, then
 * refreshes the list and notifies the app shell.
 */
using System.Collections.Generic;
using System.Windows.Input;
using iService.Helpers;
using iService.Models;
using iService.Models.ViewModels;
using iService.Views;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerSettingsViewModel : ViewModelBase
    {
        public ContentView Toolbar => new ToolBar(this);

        public CustomerSettingsViewModel()
        {
            SetUiMode();
        }

        /// <summary>
        /// Maps the stored theme name to the row label; any other stored value leaves UiMode
        /// unchanged, which is null on first construction.
        /// </summary>
        private void SetUiMode()
        {
            switch (Settings.SelectUserAppThem)
            {
                case @"Light":
                    UiMode = @"Dark Mode Off";
                    break;
                case @"Dark":
                    UiMode = @"Dark Mode On";
                    break;
                case @"Auto":
                    UiMode = @"Dark Mode Auto";
                    break;
            }
        }

        /// <summary>
        /// Has no change notification; the TablesList refresh in SetDarkMode is what updates the
        /// visible label.
        /// </summary>
        public string UiMode { get; set; }

        /// <summary>
        /// A new list and new rows are built on each read, so raising TablesList picks up the
        /// current UiMode.
        /// </summary>
        public List<DatabaseMaintenanceModel> TablesList => new()
        {
            Language,
            DarkMode,
            About
        };

        private DatabaseMaintenanceModel Language
        {
            get
            {
                SvgImageResourceExtension tableImage = new()
                {
                    Source = @"Resources.Images.Settings.language.svg"
                };
                // The icon colour follows the app theme, taking ImageColorLight or ImageColorDark
                // from the application resources.
                tableImage.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDark"]);

                return new DatabaseMaintenanceModel
                {
                    Tables = @"Language",
                    TableImage = tableImage.ProvideValue(),
                    Command = new Command(UnderConstruction)
                };
            }
        }

        private DatabaseMaintenanceModel DarkMode
        {
            get
            {
                SvgImageResourceExtension tableImage = new()
                {
                    Source = @"Resources.Images.Settings.darkmode.svg"
                };
                tableImage.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDark"]);

                return new DatabaseMaintenanceModel
                {
                    Tables = UiMode,
                    TableImage = tableImage.ProvideValue(),
                    Command = new Command(SetDarkMode)
                };
            }
        }


        private DatabaseMaintenanceModel About
        {
            get
            {
                SvgImageResourceExtension tableImage = new()
                {
                    Source = @"Resources.Images.Settings.about.svg"
                };
                tableImage.SetAppThemeColor(SvgImageResourceExtension.ImageColorProperty, (Color)Application.Current.Resources["ImageColorLight"], (Color)Application.Current.Resources["ImageColorDark"]);

                return new DatabaseMaintenanceModel
                {
                    Tables = "About",
                    TableImage = tableImage.ProvideValue(),
                    Command = new Command(async () =>
                    {
                        // Push the sub page onto navigation stack
                        await PopupNavigation.Instance.PushAsync(new About(), true);
                    })
                };
            }
        }

        /// <summary>
        /// Cycles Light to Dark to Auto and back to Light, setting both the live app theme and the
        /// stored setting; e.g. stored Light becomes Dark. An unrecognised stored value changes
        /// nothing but still refreshes.
        /// </summary>
        private void SetDarkMode()
        {
            switch (Settings.SelectUserAppThem)
            {
                case @"Light":
                    Application.Current.UserAppTheme = OSAppTheme.Dark;
                    Settings.SelectUserAppThem = OSAppTheme.Dark.ToString();
                    break;
                case @"Dark":
                    // Auto hands the theme back to the operating system and stores the text
                    // "Auto" rather than an OSAppTheme name.
                    Application.Current.UserAppTheme = OSAppTheme.Unspecified;
                    Settings.SelectUserAppThem = "Auto";
                    break;
                case @"Auto":
                    Application.Current.UserAppTheme = OSAppTheme.Light;
                    Settings.SelectUserAppThem = OSAppTheme.Light.ToString();
                    break;
            }

            SetUiMode();
            // The dark mode row copied the old UiMode into its label, so the list must be rebuilt.
            OnPropertyChanged(nameof(TablesList));

            // Sends the UpdateAppShell message, with the same string as sender, to any subscriber
            // of that name.
            MessagingCenter.Send("UpdateAppShell", "UpdateAppShell");
        }

        /// <summary>
        /// Runs the tapped row's own command with no parameter.
        /// </summary>
        public ICommand ItemClicked => new Command<DatabaseMaintenanceModel>(x =>
        {
            x.Command.Execute(null);
        });

        private static void UnderConstruction()
        {
            Display.DisplayMessage("Attention", "Still under construction", "OK");
        }
    }
}
