/*
 * Row item whose ImageSource and Label properties FlyoutViewCell binds to by name.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace iService.Models.ViewCells
{
	public class FlyoutView
	{
        public ImageSource ImageSource { get; set; }
        public string Label { get; set; }
        public ICommand Command { get; set; }
    }
}
