namespace iService.SelfService.Views.Profile {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PasswordReset : Xamarin.Forms.ContentPage {

		
		public PasswordReset(iService.Models.ViewModels.ViewModelBase viewModel) {
            this.InitializeComponent();
			BindingContext = viewModel;
        }
    }
}
