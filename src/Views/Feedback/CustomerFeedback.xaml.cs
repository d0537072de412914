/*
 * Code-behind for a page that records a star rating from 0 to 5 in _rating and redraws five
 * elements by setting their Source to an outline or selected embedded image. Each tap handler sets
 * the rating and fills the stars from the first up to the tapped position. The handlers for
 * positions one to four first call ResetRatings, so no stars from an earlier, higher choice stay
 * selected. The Reset button calls the same method and returns the rating to zero. In the code
 * shown, _rating is written but never read.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Feedback
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerFeedback : ContentPage
    {
        #region Fields

        /// <summary>
        /// Number of selected stars: it is 0 before any tap and after a reset, and each tap handler
        /// sets it to a value from 1 to 5.
        /// </summary>
        private int _rating;

        #endregion

        public CustomerFeedback()
        {
            // Builds the XAML-declared elements, which the handlers below use, so this call has to
            // come first.
            InitializeComponent();
        }

        void Reset_Clicked(object sender, EventArgs e)
        {
            ResetRatings();
        }

        /// <summary>
        /// Clears the rating and shows all five elements as outlines, which gives the tap handlers
        /// an empty state to fill from.
        /// </summary>
        private void ResetRatings()
        {
            _rating = 0;
            I.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Ii.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Iii.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Iv.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            V.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
        }

        void IRate_Tapped(object sender, EventArgs e)
        {
            // Clearing first matters when the rating drops: going from 4 to 1 would otherwise
            // leave the second to fourth elements selected.
            ResetRatings();
            _rating = 1;
            I.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }

        void IIRate_Tapped(object sender, EventArgs e)
        {
            ResetRatings();
            _rating = 2;
            I.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }

        void IIIRate_Tapped(object sender, EventArgs e)
        {
            ResetRatings();
            _rating = 3;
            I.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }

        void IVRate_Tapped(object sender, EventArgs e)
        {
            ResetRatings();
            _rating = 4;
            I.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iv.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }

        void VRate_Tapped(object sender, EventArgs e)
        {
            // No reset is needed here, because all five elements are set to selected and that
            // replaces whatever they showed before.
            _rating = 5;
            I.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iv.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            V.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }

    }
}
