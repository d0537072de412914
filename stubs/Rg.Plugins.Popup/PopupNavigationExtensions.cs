// Stands in for Rg.Plugins.Popup's navigation extensions (package Rg.Plugins.Popup). The app only
// imports their namespace (CustomerWorkOrderClosed.xaml.cs) and calls none of them.
namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>
    /// Holds the namespace the app imports; the app calls no extension from it.
    /// </summary>
    public static class PopupNavigationExtensions
    {
    }
}
