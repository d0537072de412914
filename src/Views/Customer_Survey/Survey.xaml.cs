/*
 * A Xamarin.Forms page code-behind for a four-question star survey, with one row of five star
 * images for each of the Job, recommend, happy and satisfied rows. Each tap handler records a
 * score in the shared _rating field and paints the first N stars of its own row with the selected
 * image. Handlers only switch stars to selected and never back to outline, so ResetRatings,
 * reached through Reset_Clicked, is the only path that clears stars. It clears all twenty stars at
 * once and sets _rating to 0. Because all four rows write one field, _rating holds the score of
 * whichever row was tapped last, not a score for each row.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Customer_Survey
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Survey : ContentPage
    {
        /// <summary>
        /// Score from the most recent tap in any row: 1 to 5 after a tap, 0 after a reset, and the
        /// default 0 before any tap. A tap of 4 on the Job row and then 2 on the happy row leaves
        /// it at 2.
        /// </summary>
        int _rating;

        /// <summary>
        /// InitializeComponent loads the compiled XAML and assigns the named Image fields. Every
        /// handler below dereferences those fields, so it must run before any of them.
        /// </summary>
        public Survey()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event handler that delegates to ResetRatings, so the whole page clears in one step.
        /// </summary>
        void Reset_Clicked(object sender, System.EventArgs e)
        {
            ResetRatings();
        }

        /// <summary>
        /// Restores every row to outline stars and sets the score to 0. This is the only code that
        /// undoes the selected image. After stars 1 to 4 of a row are lit, a later tap on star 2
        /// leaves stars 3 and 4 lit until this runs.
        /// </summary>
        void ResetRatings()
        {
            _rating = 0;
            // ImageSource.FromResource resolves an embedded resource by its manifest name. This
            // string and the selected-star string used by the tap handlers must match the resource
            // names in the built assembly, or the images will not load.
            I_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Ii_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Iii_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Iv_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            V_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            I_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Ii_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Iii_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Iv_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            V_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            I_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Ii_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Iii_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Iv_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            V_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            I_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Ii_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Iii_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            Iv_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
            V_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_outline.png");
        }


        /// <summary>
        /// Job row, star 1: sets the score to 1 and lights only the first star. Stars 2 to 5 keep
        /// whatever image they already show.
        /// </summary>
        void IRate_Tapped(object sender, System.EventArgs e)
        {
            _rating = 1;
            I_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Job row, star 2: score 2. Lights stars 1 and 2 and leaves stars 3 to 5 unchanged.
        /// </summary>
        void IIRate_Tapped(object sender, System.EventArgs e)
        {
            _rating = 2;
            I_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Job row, star 3: score 3. Lights stars 1 to 3. If the row showed five stars, stars 4 and
        /// 5 stay lit.
        /// </summary>
        void IIIRate_Tapped(object sender, System.EventArgs e)
        {
            _rating = 3;
            I_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Job row, star 4: score 4. Lights stars 1 to 4 and leaves star 5 as it was.
        /// </summary>
        void IVRate_Tapped(object sender, System.EventArgs e)
        {
            _rating = 4;
            I_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iv_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Job row, star 5: score 5. Lights all five stars, so the row shows a full rating no
        /// matter what it showed before.
        /// </summary>
        void VRate_Tapped(object sender, System.EventArgs e)
        {
            _rating = 5;
            I_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iv_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            V_Job.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }

        /// <summary>
        /// The recommend row follows the Job pattern: star N sets _rating to N and lights
        /// I_recommend through the Nth image. Its score goes into the same field as the other rows.
        /// </summary>
        void IRate_Tapped_Recommend(object sender, System.EventArgs e)
        {
            _rating = 1;
            I_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Recommend star 2: score 2, stars 1 and 2 lit, stars 3 to 5 unchanged.
        /// </summary>
        void IIRate_Tapped_Recommend(object sender, System.EventArgs e)
        {
            _rating = 2;
            I_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Recommend star 3: score 3, stars 1 to 3 lit. Any lit stars above 3 stay lit.
        /// </summary>
        void IIIRate_Tapped_Recommend(object sender, System.EventArgs e)
        {
            _rating = 3;
            I_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Recommend star 4: score 4, stars 1 to 4 lit.
        /// </summary>
        void IVRate_Tapped_Recommend(object sender, System.EventArgs e)
        {
            _rating = 4;
            I_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iv_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Recommend star 5: score 5, every recommend star lit.
        /// </summary>
        void VRate_Tapped_Recommend(object sender, System.EventArgs e)
        {
            _rating = 5;
            I_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iv_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            V_recommend.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }

        /// <summary>
        /// The happy row uses the same scheme with the *_happy images. A tap here replaces any
        /// score set from the Job or recommend rows.
        /// </summary>
        void IRate_Tapped_Happy(object sender, System.EventArgs e)
        {
            _rating = 1;
            I_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Happy star 2: score 2, stars 1 and 2 lit.
        /// </summary>
        void IIRate_Tapped_Happy(object sender, System.EventArgs e)
        {
            _rating = 2;
            I_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Happy star 3: score 3, stars 1 to 3 lit, higher stars unchanged.
        /// </summary>
        void IIIRate_Tapped_Happy(object sender, System.EventArgs e)
        {
            _rating = 3;
            I_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Happy star 4: score 4, stars 1 to 4 lit.
        /// </summary>
        void IVRate_Tapped_Happy(object sender, System.EventArgs e)
        {
            _rating = 4;
            I_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iv_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Happy star 5: score 5, all five happy stars lit.
        /// </summary>
        void VRate_Tapped_Happy(object sender, System.EventArgs e)
        {
            _rating = 5;
            I_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iv_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            V_happy.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }

        /// <summary>
        /// The satisfied row uses the same scheme with the *_satisfied images. Star 1 sets the
        /// score to 1 and lights only the first star.
        /// </summary>
        void IRate_Tapped_Satisfied(object sender, System.EventArgs e)
        {
            _rating = 1;
            I_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Satisfied star 2: score 2, stars 1 and 2 lit.
        /// </summary>
        void IIRate_Tapped_Satisfied(object sender, System.EventArgs e)
        {
            _rating = 2;
            I_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Satisfied star 3: score 3, stars 1 to 3 lit.
        /// </summary>
        void IIIRate_Tapped_Satisfied(object sender, System.EventArgs e)
        {
            _rating = 3;
            I_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Satisfied star 4: score 4, stars 1 to 4 lit. Star 5 keeps its current image.
        /// </summary>
        void IVRate_Tapped_Satisfied(object sender, System.EventArgs e)
        {
            _rating = 4;
            I_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iv_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }
        /// <summary>
        /// Satisfied star 5: score 5, all five satisfied stars lit. As in every row, the stars stay
        /// lit until ResetRatings runs.
        /// </summary>
        void VRate_Tapped_Satisfied(object sender, System.EventArgs e)
        {
            _rating = 5;
            I_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Ii_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iii_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            Iv_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
            V_satisfied.Source = ImageSource.FromResource("iService.Resources.Images.Feedback.Feedback.star_selected.png");
        }


    }
}
