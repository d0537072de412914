/*
 * Builds the customer-survey page in code. Twenty star images are created first, each with its own
 * tap handler, then registered by field name in the page's name scope and placed in four
 * five-column rating grids, one under each question label. A header row holds a close icon bound
 * to Close, the title, and a Reset button whose visibility follows SaveVisible.
 */
namespace iService.Views.Customer_Survey {
    using System;
    using FFImageLoading.Svg.Forms;
    using iService.Controls;
    using iService.Helpers;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;


    public partial class Survey : ContentPage {

        /// <summary>
        /// The twenty star images that InitializeComponent creates and the tap handlers set.
        /// </summary>
        private Image I_Job, Ii_Job, Iii_Job, Iv_Job, V_Job, I_recommend, Ii_recommend, Iii_recommend, Iv_recommend, V_recommend, I_happy, Ii_happy, Iii_happy, Iv_happy, V_happy, I_satisfied, Ii_satisfied, Iii_satisfied, Iv_satisfied, V_satisfied;


        private const string StarOutline = "Resources.Images.Feedback.Feedback.star_outline.png";

        /// <summary>
        /// The star fields must be filled before the RegisterName and CreateRatingGrid calls below,
        /// because those calls read them; a grid built first would receive null images. The number
        /// passed to CreateStar is the star's column, 0 to 4, within its question's row.
        /// </summary>
        private void InitializeComponent() {
            I_Job = CreateStar(0, IRate_Tapped);
            Ii_Job = CreateStar(1, IIRate_Tapped);
            Iii_Job = CreateStar(2, IIIRate_Tapped);
            Iv_Job = CreateStar(3, IVRate_Tapped);
            V_Job = CreateStar(4, VRate_Tapped);
            I_recommend = CreateStar(0, IRate_Tapped_Recommend);
            Ii_recommend = CreateStar(1, IIRate_Tapped_Recommend);
            Iii_recommend = CreateStar(2, IIIRate_Tapped_Recommend);
            Iv_recommend = CreateStar(3, IVRate_Tapped_Recommend);
            V_recommend = CreateStar(4, VRate_Tapped_Recommend);
            I_happy = CreateStar(0, IRate_Tapped_Happy);
            Ii_happy = CreateStar(1, IIRate_Tapped_Happy);
            Iii_happy = CreateStar(2, IIIRate_Tapped_Happy);
            Iv_happy = CreateStar(3, IVRate_Tapped_Happy);
            V_happy = CreateStar(4, VRate_Tapped_Happy);
            I_satisfied = CreateStar(0, IRate_Tapped_Satisfied);
            Ii_satisfied = CreateStar(1, IIRate_Tapped_Satisfied);
            Iii_satisfied = CreateStar(2, IIIRate_Tapped_Satisfied);
            Iv_satisfied = CreateStar(3, IVRate_Tapped_Satisfied);
            V_satisfied = CreateStar(4, VRate_Tapped_Satisfied);

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterName(nameScope, "I_Job", I_Job);
            RegisterName(nameScope, "Ii_Job", Ii_Job);
            RegisterName(nameScope, "Iii_Job", Iii_Job);
            RegisterName(nameScope, "Iv_Job", Iv_Job);
            RegisterName(nameScope, "V_Job", V_Job);
            RegisterName(nameScope, "I_recommend", I_recommend);
            RegisterName(nameScope, "Ii_recommend", Ii_recommend);
            RegisterName(nameScope, "Iii_recommend", Iii_recommend);
            RegisterName(nameScope, "Iv_recommend", Iv_recommend);
            RegisterName(nameScope, "V_recommend", V_recommend);
            RegisterName(nameScope, "I_happy", I_happy);
            RegisterName(nameScope, "Ii_happy", Ii_happy);
            RegisterName(nameScope, "Iii_happy", Iii_happy);
            RegisterName(nameScope, "Iv_happy", Iv_happy);
            RegisterName(nameScope, "V_happy", V_happy);
            RegisterName(nameScope, "I_satisfied", I_satisfied);
            RegisterName(nameScope, "Ii_satisfied", Ii_satisfied);
            RegisterName(nameScope, "Iii_satisfied", Iii_satisfied);
            RegisterName(nameScope, "Iv_satisfied", Iv_satisfied);
            RegisterName(nameScope, "V_satisfied", V_satisfied);

            var root = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var header = new StackLayout {
                Padding = new Thickness(20, 0, 0, 0),
                BackgroundColor = (Color)StaticResource("Primary"),
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var closeIconSource = new SvgImageResourceExtension {
                Source = "Resources.Images.General.cross.svg",
                ImageColor = (Color)StaticResource("ElementBackground")
            };
            var closeIcon = new SvgCachedImage {
                Aspect = Aspect.AspectFill,
                HeightRequest = 25,
                Source = ProvideImage(closeIconSource),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25
            };
            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("Close"));
            closeIcon.GestureRecognizers.Add(closeTap);
            header.Children.Add(closeIcon);

            var titleLabel = new CustomLabel();
            titleLabel.SetValue(CustomLabel.CustomFontAttributesProperty, global::iService.Enum.FontAttributes.Bold);
            titleLabel.SetValue(CustomLabel.CustomFontSizeProperty, global::iService.Enum.FontSize.Heading);
            titleLabel.Text = "Customer Survey";
            titleLabel.TextColor = (Color)StaticResource("ElementBackground");
            titleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            header.Children.Add(titleLabel);

            var resetButton = new CustomButton();
            resetButton.SetValue(CustomButton.ButtonTypeProperty, global::iService.Enum.ButtonType.Dark);
            resetButton.Clicked += Reset_Clicked;
            resetButton.SetValue(Button.FontProperty, new FontTypeConverter().ConvertFromInvariantString("Bold"));
            resetButton.FontSize = 16;
            resetButton.HorizontalOptions = LayoutOptions.EndAndExpand;
            resetButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("SaveVisible"));
            resetButton.Text = "Reset";
            header.Children.Add(resetButton);

            root.Children.Add(header);

            var content = new StackLayout {
                Padding = new Thickness(20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            content.Children.Add(CreateQuestionLabel("How satisfied were you with the job?"));
            content.Children.Add(CreateRatingGrid(I_Job, Ii_Job, Iii_Job, Iv_Job, V_Job));
            content.Children.Add(CreateQuestionLabel("Would you recommend talmeDor?"));
            content.Children.Add(CreateRatingGrid(I_recommend, Ii_recommend, Iii_recommend, Iv_recommend, V_recommend));
            content.Children.Add(CreateQuestionLabel("Were you happy with talmeDor representative?"));
            content.Children.Add(CreateRatingGrid(I_happy, Ii_happy, Iii_happy, Iv_happy, V_happy));
            content.Children.Add(CreateQuestionLabel("How satisfied were you with the turnaround on the job?"));
            content.Children.Add(CreateRatingGrid(I_satisfied, Ii_satisfied, Iii_satisfied, Iv_satisfied, V_satisfied));

            var submitButton = new CustomButton {
                Margin = new Thickness(10, 10, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "SUBMIT"
            };
            submitButton.SetValue(CustomButton.ButtonTypeProperty, global::iService.Enum.ButtonType.Dark);
            content.Children.Add(submitButton);

            root.Children.Add(content);
            Content = root;
        }

        /// <summary>
        /// Reads only the application-wide dictionary, not page resources. The callers cast the
        /// result to Color, so a missing key or a value of another type fails while the page is
        /// being built.
        /// </summary>
        private static object StaticResource(string key) {
            return Application.Current.Resources[key];
        }

        private static ImageSource ProvideImage(IMarkupExtension extension) {
            return (ImageSource)extension.ProvideValue(null);
        }

        private static void RegisterName(INameScope nameScope, string name, Element element) {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null)
                element.StyleId = name;
        }

        private static CustomLabel CreateQuestionLabel(string text) {
            var label = new CustomLabel();
            label.SetValue(CustomLabel.CustomFontAttributesProperty, global::iService.Enum.FontAttributes.None);
            label.SetValue(CustomLabel.CustomFontSizeProperty, global::iService.Enum.FontSize.Heading);
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            label.MaxLines = 2;
            label.Text = text;
            label.TextColor = (Color)StaticResource("Primary");
            return label;
        }

        /// <summary>
        /// The background StackLayout spans all five columns and is added before the stars, so it
        /// is drawn beneath them. Each star's column comes from CreateStar, not from the order of
        /// the arguments.
        /// </summary>
        private static Grid CreateRatingGrid(params Image[] stars) {
            var grid = new Grid {
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            for (int column = 0; column < 5; column++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var background = new StackLayout();
            Grid.SetRow(background, 0);
            Grid.SetColumn(background, 0);
            Grid.SetColumnSpan(background, 5);
            grid.Children.Add(background);

            foreach (Image star in stars)
                grid.Children.Add(star);
            return grid;
        }

        private static Image CreateStar(int column, EventHandler tapped) {
            var star = new Image {
                Margin = new Thickness(10),
                HeightRequest = 50,
                Source = ProvideImage(new ImageResourceExtension { Source = StarOutline }),
                WidthRequest = 50
            };
            Grid.SetRow(star, 0);
            Grid.SetColumn(star, column);
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            star.GestureRecognizers.Add(tap);
            return star;
        }
    }
}
