/*
 * Shows a yes/no popup whose two buttons complete the base Process with true or false. The caller
 * awaits that result and then removes the popup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationDialog : Base.DialogBase
    {
        public string YesButtonText { get; set; }
        public string NoButtonText { get; set; }

        public ConfirmationDialog(string header, string message)
        {
            InitializeComponent();
            _header = header;
            _message = message;

            // Button texts are applied on appearing because the service sets them in an object
            // initializer, which runs after this constructor.
            OnApearing = () =>
            {
                BtnNo.Text = NoButtonText;
                BtnYes.Text = YesButtonText;
            };

            BtnNo.Clicked += (sender, args) => { Process.TrySetResult(false); };
            BtnYes.Clicked += (sender, args) => { Process.TrySetResult(true); };
        }
    }
}
