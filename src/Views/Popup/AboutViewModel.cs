/*
 * Exposes the heading and version details for an about popup, reading the service values from the
 * shared active service info on every get rather than storing them.
 */
using iService.Models;
using iService.Models.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace iService.Views.Popup
{
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel()
        {
            // A setting of 0 picks the workforce heading, and any other value picks the
            // self-service one.
            Heading = Helpers.Settings.WorkForceSelected == 0 ? "Workforce Mobility" : "Customer Self Service";
        }

        public string APIVersion { get => StaticData.Instance.ActiveServiceInfo.ApiVersion; }

        public string CSMCulture { get => StaticData.Instance.ActiveServiceInfo.CsmCulture; }

        public string CSMVersion { get => StaticData.Instance.ActiveServiceInfo.CsmVersion; }

        public string AppVersion { get => Xamarin.Essentials.VersionTracking.CurrentVersion; }

        public string AppBuild { get => Xamarin.Essentials.VersionTracking.CurrentBuild; }

        public string Heading
        { get; set; }
    }
}
