/*
 * Drives an intro carousel of three pages, each pairing a looping embedded Lottie animation with
 * three localized text lines. The constructor starts a ten-second timer that advances Position and
 * wraps it back to the first page, and the view binds its carousel to IntroPages and Position. The
 * login and signup commands leave the intro by replacing the application's main page.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Lottie.Forms;
using Xamarin.Forms;
using iService.Resources;
using iService.Views;

namespace iService.Models.ViewModels
{
    public class IntroPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Index into IntroPages of the page now shown; it starts at 0.
        /// </summary>
        private int _position;

        public IntroPageViewModel()
        {
            // AutoRotate returns true, which keeps Device.StartTimer repeating, so nothing in this
            // class stops the ten-second rotation.
            Device.StartTimer(new TimeSpan(0, 0, 10), AutoRotate);
        }

        private bool AutoRotate()
        {
            // With three pages the sequence is 0, 1, 2, 0; the += in the true branch already
            // writes Position once before the outer assignment writes the same value again, so
            // each step raises the change notification twice.
            Position = Position != IntroPages.Count - 1 ? Position += 1 : 0;
            return true;
        }

        public int Position
        {
            get => _position;
            set
            {
                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        /// <summary>
        /// Each read builds a new collection holding new page objects and new AnimationView
        /// instances; the Count that AutoRotate reads is 3.
        /// </summary>
        public ObservableCollection<Pages> IntroPages => new ObservableCollection<Pages>
            {
                Page1,
                Page2,
                Page3,
            };

        /// <summary>
        /// The three pages share the same animation settings and differ only in the embedded JSON
        /// resource path and their three resource strings.
        /// </summary>
        private static Pages Page1 => new Pages
            {
                AnimationView = new AnimationView
                {
                    AnimationSource = AnimationSource.EmbeddedResource,
                    HeightRequest = 600,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Speed = 0.4f,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    AutoPlay = true,
                    RepeatMode = RepeatMode.Reverse,
                    Animation = "Resources.Images.Intro.animation1.json"
                },
                Label1 = AppResources.Digital_Productivity,
                Label2 = AppResources.Enhance_Customer_Service,
                Label3 = AppResources.ITIL_Based_Flowmodel,
            };

        private static Pages Page2 => new Pages
            {
                AnimationView = new AnimationView
                {
                    AnimationSource = AnimationSource.EmbeddedResource,
                    HeightRequest = 600,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Speed = 0.4f,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    AutoPlay = true,
                    RepeatMode = RepeatMode.Reverse,
                    Animation = "Resources.Images.Intro.animation2.json"
                },
                Label1 = AppResources.Enhance_Customer_Service,
                Label2 = AppResources.Improve_execution,
                Label3 = AppResources.Follow_best_practice_processes_at,
            };

        private static Pages Page3 => new Pages
            {
                AnimationView = new AnimationView
                {
                    AnimationSource = AnimationSource.EmbeddedResource,
                    HeightRequest = 600,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Speed = 0.4f,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    AutoPlay = true,
                    RepeatMode = RepeatMode.Reverse,
                    Animation = "Resources.Images.Intro.animation3.json"
                },
                Label1 = AppResources.productivity_and_automate_work_flows,
                Label2 = AppResources.Prevent_SLA_breaches,
                Label3 = AppResources.scale_without_costly_integration_fees,
            };

        public ICommand LoginCommand => new Command(() =>
            {
                // Setting MainPage swaps the whole root page, so the intro page and this view
                // model are no longer shown.
                Application.Current.MainPage = new Login(false);
            });

        public ICommand SignupCommand => new Command(() =>
            {
                Application.Current.MainPage = new Signup();
            });
    }
}
