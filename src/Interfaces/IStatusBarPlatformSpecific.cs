using Xamarin.Forms;

namespace iService.Interfaces
{
    /// <summary>Interface for status bar color - platform specific</summary>
    public interface IStatusBarPlatformSpecific
    {
        /// <summary>Set status bar color</summary>
        void SetStatusBarColor(Color color);
    }
}
