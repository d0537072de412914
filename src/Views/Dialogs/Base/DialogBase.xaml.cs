/*
 * Shows a popup with a header and an optional message, and lets callers await what the user chose.
 * Each time the page appears, OnAppearing fills the labels, runs the OnApearing hook and then
 * creates a new pending Process. GetResult hands out that task, and a subclass or a tap on the
 * close control completes it. Subclasses put their buttons in ActionsPlaceHolder.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Dialogs.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class DialogBase : PopupPage
    {
        protected Action OnApearing;

        protected TaskCompletionSource<object> Process;

        protected IPopupNavigation _popupNavigation;

        protected string _message;
        protected string _header;

        protected string Message
        {
            get => _message;
            set
            {
                _message = value;
            }
        }

        protected string Header
        {
            get => _header;
            set
            {
                _header = value;
            }
        }

        protected DialogBase()
        {
            InitializeComponent();

            _popupNavigation = PopupNavigation.Instance;

            // Taps on the background do not dismiss the popup, so such a tap cannot close it and
            // leave Process pending.
            CloseWhenBackgroundIsClicked = false;
        }

        public View ActionsPlaceHolder
        {
            get => (View)GetValue(ActionsPlaceHolderProperty);
            set => SetValue(ActionsPlaceHolderProperty, value);
        }

        public static readonly BindableProperty ActionsPlaceHolderProperty =
            BindableProperty.Create("ActionsPlaceHolder", typeof(View), typeof(DialogBase), null, BindingMode.TwoWay);

        protected override void OnAppearing()
        {
            base.OnAppearing();


            // A null or empty message hides the label rather than leaving a blank line.
            if (string.IsNullOrEmpty(_message))
            {
                LblMessage.IsVisible = false;
            }
            else
            {
                LblMessage.Text = _message;
            }
            LblHeader.Text = _header;
            OnApearing?.Invoke();
            // Process is null until the page first appears, so GetResult must be called after
            // that. Each new appearance replaces the pending task.
            Process = new TaskCompletionSource<object>();
        }

        public virtual Task<object> GetResult()
        {
            return Process.Task;
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Closing with the cross completes Process with false, the answer No, unless a
            // subclass has already set a result.
            await _popupNavigation.PopAsync();
            Process?.TrySetResult(false);
        }
    }
}
