// Stands in for SignaturePad's SignaturePadView (package Xamarin.Controls.SignaturePad.Forms): the
// pad a signature is drawn on, with its caption, its clear button and the commands it runs.
using System.Windows.Input;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// A pad to sign on. Strokes come from the touch screen, which a device without a screen
    /// lacks, so the pad stays blank and holds the commands and looks the page sets on it.
    /// </summary>
    public class SignaturePadView : View
    {
        /// <summary>
        /// Runs when the pad is cleared.
        /// </summary>
        public static readonly BindableProperty ClearedCommandProperty =
            BindableProperty.Create(nameof(ClearedCommand), typeof(ICommand), typeof(SignaturePadView));

        /// <summary>
        /// Runs when a stroke is finished.
        /// </summary>
        public static readonly BindableProperty StrokeCompletedCommandProperty =
            BindableProperty.Create(nameof(StrokeCompletedCommand), typeof(ICommand), typeof(SignaturePadView));

        /// <summary>
        /// Runs when the pad is cleared.
        /// </summary>
        public ICommand ClearedCommand
        {
            get => (ICommand)GetValue(ClearedCommandProperty);
            set => SetValue(ClearedCommandProperty, value);
        }

        /// <summary>
        /// Runs when a stroke is finished.
        /// </summary>
        public ICommand StrokeCompletedCommand
        {
            get => (ICommand)GetValue(StrokeCompletedCommandProperty);
            set => SetValue(StrokeCompletedCommandProperty, value);
        }

        /// <summary>
        /// Text under the signature line.
        /// </summary>
        public string CaptionText { get; set; }

        /// <summary>
        /// Font size of the clear button.
        /// </summary>
        public double ClearFontSize { get; set; }

        /// <summary>
        /// Text colour of the clear button.
        /// </summary>
        public Color ClearTextColor { get; set; }

        /// <summary>
        /// Colour of the signature line.
        /// </summary>
        public Color SignatureLineColor { get; set; }

        /// <summary>
        /// Colour of the strokes.
        /// </summary>
        public Color StrokeColor { get; set; }

        /// <summary>
        /// Width of the strokes.
        /// </summary>
        public float StrokeWidth { get; set; }
    }
}
