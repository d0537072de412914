using System;
using FFImageLoading.Svg.Forms;
using iService.Controls;
using iService.Helpers;
using iService.Models.ViewCells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iService.Views.Event
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Event : ContentPage
	{
		/// <summary>
		/// These fields are assigned only through the out parameters of CreateSection, so they are
		/// null until InitializeComponent has run.
		/// </summary>
		private SvgCachedImage Today_Down_Arrow;
		private SvgCachedImage Today_Up_Arrow;
		private CustomListView TodayList;
		private SvgCachedImage Tomorrow_Down_Arrow;
		private SvgCachedImage Tomorrow_Up_Arrow;
		private CustomListView TomorrowList;
		private SvgCachedImage Future_Down_Arrow;
		private SvgCachedImage Future_Up_Arrow;
		private CustomListView FutureList;
		private SvgCachedImage Overdue_Down_Arrow;
		private SvgCachedImage Overdue_Up_Arrow;
		private CustomListView OverdueList;

		/// <summary>
		/// Sections are added in the fixed order today, tomorrow, future, overdue.
		/// </summary>
		private void InitializeComponent()
		{
			var root = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var toolbar = new ContentView { HorizontalOptions = LayoutOptions.FillAndExpand };
			toolbar.SetBinding(ContentView.ContentProperty, "Toolbar");
			root.Children.Add(toolbar);

			var header = new StackLayout
			{
				Padding = new Thickness(20, 0, 20, 0),
				BackgroundColor = GetResourceColor("Secondary"),
				HeightRequest = 45,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal
			};

			var titleLabel = CreateHeadingLabel(GetResourceColor("ElementBackground"));
			titleLabel.Text = "Events";
			titleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
			header.Children.Add(titleLabel);

			var publicIdLabel = CreateHeadingLabel(GetResourceColor("ElementBackground"));
			publicIdLabel.SetBinding(Label.TextProperty, "BusObPublicId");
			publicIdLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
			header.Children.Add(publicIdLabel);

			root.Children.Add(header);

			var sections = new StackLayout
			{
				Margin = new Thickness(10, 0, 10, 10),
				BackgroundColor = GetResourceColor("Background"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			sections.Children.Add(CreateSection("Today", "TodayListView",
				Today_Down_Arrow_Image_Tapped, Today_Up_Arrow_Image_Tapped,
				out Today_Down_Arrow, out Today_Up_Arrow, out TodayList));
			sections.Children.Add(CreateSection("Tomorrow", "TomorrowListView",
				Tomorrow_Down_Arrow_Image_Tapped, Tomorrow_Up_Arrow_Image_Tapped,
				out Tomorrow_Down_Arrow, out Tomorrow_Up_Arrow, out TomorrowList));
			sections.Children.Add(CreateSection("Future", "FutureListView",
				Future_Down_Arrow_Image_Tapped, Future_Up_Arrow_Image_Tapped,
				out Future_Down_Arrow, out Future_Up_Arrow, out FutureList));
			sections.Children.Add(CreateSection("Overdue", "OverDueListView",
				Overdue_Down_Arrow_Image_Tapped, Overdue_Up_Arrow_Image_Tapped,
				out Overdue_Down_Arrow, out Overdue_Up_Arrow, out OverdueList));

			root.Children.Add(new ScrollView { Content = sections });

			Content = root;
		}

		/// <summary>
		/// Output parameters hand the arrows and list back so the caller can keep them in fields
		/// for those handlers.
		/// </summary>
		private StackLayout CreateSection(string title, string itemsSourcePath,
			EventHandler downTapped, EventHandler upTapped,
			out SvgCachedImage downArrow, out SvgCachedImage upArrow, out CustomListView list)
		{
			var section = new StackLayout
			{
				BackgroundColor = GetResourceColor("Background"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				VerticalOptions = LayoutOptions.Start
			};

			var titleRow = new StackLayout
			{
				BackgroundColor = GetResourceColor("Background"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				VerticalOptions = LayoutOptions.StartAndExpand
			};

			var titleLabel = CreateHeadingLabel(GetResourceColor("Primary"));
			titleLabel.Margin = new Thickness(15, 15, 0, 0);
			titleLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
			titleLabel.Text = title;
			titleLabel.VerticalOptions = LayoutOptions.StartAndExpand;
			titleRow.Children.Add(titleLabel);

			// Both arrows are always added and always visible; folding the section is left
			// entirely to the tap handlers passed in.
			downArrow = CreateArrow("Resources.Images.General.arrow_drop_down.svg", downTapped);
			titleRow.Children.Add(downArrow);

			upArrow = CreateArrow("Resources.Images.General.arrow_drop_up.svg", upTapped);
			titleRow.Children.Add(upArrow);

			section.Children.Add(titleRow);

			section.Children.Add(new BoxView
			{
				Margin = new Thickness(15, 0, 15, 0),
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Color = GetResourceColor("ElementOffColor")
			});

			list = new CustomListView
			{
				Margin = new Thickness(15, 0, 0, 0),
				HasUnevenRows = true,
				IsPullToRefreshEnabled = true,
				RefreshAllowed = true,
				RefreshControlColor = GetResourceColor("Primary"),
				SeparatorVisibility = SeparatorVisibility.None,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalScrollBarVisibility = ScrollBarVisibility.Always
			};
			list.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing", BindingMode.OneWay);
			list.SetBinding(CustomListView.ItemClickCommandProperty, "ItemTapped");
			// Each section binds to its own collection path, while refresh state, refresh command
			// and tap command are shared, so one refresh shows the spinner on all four lists.
			list.SetBinding(ListView.ItemsSourceProperty, itemsSourcePath);
			list.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
			section.Children.Add(list);

			return section;
		}

		private static SvgCachedImage CreateArrow(string source, EventHandler tapped)
		{
			var arrow = new SvgCachedImage
			{
				Margin = new Thickness(15, 0, 0, 15),
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};

			var image = new SvgImageResourceExtension
			{
				Source = source,
				ImageColor = GetResourceColor("Primary")
			};
			// The markup extension is evaluated by hand with a null service provider because the
			// page is built in code rather than XAML.
			arrow.Source = (ImageSource)((IMarkupExtension)image).ProvideValue(null);

			var tap = new TapGestureRecognizer();
			tap.Tapped += tapped;
			arrow.GestureRecognizers.Add(tap);

			return arrow;
		}

		private static CustomLabel CreateHeadingLabel(Color textColor)
		{
			var label = new CustomLabel();
			label.SetValue(CustomLabel.CustomFontAttributesProperty, iService.Enum.FontAttributes.None);
			label.SetValue(CustomLabel.CustomFontSizeProperty, iService.Enum.FontSize.Heading);
			label.TextColor = textColor;
			return label;
		}

		private static Color GetResourceColor(string key)
		{
			// Throws KeyNotFoundException if the key is missing from the application resources,
			// and InvalidCastException if the entry is not a Color, so every key used on this page
			// must be defined as a Color.
			return (Color)Application.Current.Resources[key];
		}
	}
}
