// Stands in for ZXing.Net.Mobile's ZXingDefaultOverlay (package ZXing.Net.Mobile.Forms): the texts
// and flash button laid over the camera view.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Handles a tap on the overlay's flash button.
    /// </summary>
    public delegate void FlashButtonClickedDelegate(Button sender, EventArgs e);

    /// <summary>
    /// A text above and below the camera view and a button that toggles the camera light.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        private readonly Label _top = new Label { VerticalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Center };
        private readonly Label _bottom = new Label { VerticalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.Center };
        private readonly Button _flash = new Button { Text = "Flash", IsVisible = false, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };

        /// <summary>
        /// Lays out the texts and the flash button.
        /// </summary>
        public ZXingDefaultOverlay()
        {
            _flash.Clicked += (sender, e) => FlashButtonClicked?.Invoke(_flash, e);
            Children.Add(_top);
            Children.Add(_bottom);
            Children.Add(_flash);
        }

        /// <summary>
        /// Raised when the flash button is tapped.
        /// </summary>
        public event FlashButtonClickedDelegate FlashButtonClicked;

        /// <summary>
        /// Text above the camera view.
        /// </summary>
        public string TopText
        {
            get => _top.Text;
            set => _top.Text = value;
        }

        /// <summary>
        /// Text below the camera view.
        /// </summary>
        public string BottomText
        {
            get => _bottom.Text;
            set => _bottom.Text = value;
        }

        /// <summary>
        /// Whether the flash button is shown.
        /// </summary>
        public bool ShowFlashButton
        {
            get => _flash.IsVisible;
            set => _flash.IsVisible = value;
        }
    }
}
