/*
 * Singleton view model for the activity popup. Callers set Message, Progress and SpinnerCounter on
 * Instance, and each setter raises a change notification so a bound popup updates at once.
 * ClearValues blanks all three values. The remaining properties are fixed display settings
 * returned as constants.
 */
using Xamarin.Forms;

namespace iService.Models.ViewModels
{
    public class ActivityPopupViewModel : ViewModelBase
    {
        private string _spinnerLabel;
        private string _message;
        private string _progress;

        private static ActivityPopupViewModel _instance;
        /// <summary>
        /// Uses the same lock-guarded lazy creation as StaticData.Instance, and the setter skips
        /// the lock. Assigning a new object leaves pages bound to the old one without further
        /// updates.
        /// </summary>
        public static ActivityPopupViewModel Instance
        {
            get
            {
                lock (Padlock)
                {
                    return _instance ?? (_instance = new ActivityPopupViewModel());
                }
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Sets empty strings rather than null, and each setter raises its own change notification.
        /// </summary>
        public void ClearValues()
        {
            SpinnerCounter = string.Empty;
            Message = string.Empty;
            Progress = string.Empty;
        }

        public bool IsAnimationEnabled => false;

        public Color BackgroundColor => Color.Black;

        public double Opacity => 0.9;

        public bool CloseWhenBackgroundIsClicked => true;

        // Binding Objects

        public string SpinnerCounter
        {
            // Backed by the _spinnerLabel field, and it raises its change under the name
            // "SpinnerCounter".
            get { return _spinnerLabel; }
            set { _spinnerLabel = value; OnPropertyChanged("SpinnerCounter"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }

        public string Progress
        {
            get { return _progress; }
            set { _progress = value; OnPropertyChanged("Progress"); }
        }

        private static readonly object Padlock = new object();
    }
}
