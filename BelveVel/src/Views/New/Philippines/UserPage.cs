/*
 * Builds the user profile page in code: page resources and two styles, then a scrolling stack of
 * labelled sections whose entries and date picker bind two-way to the binding context's Name,
 * Status, Passport, ARC and ArcExpireDate. Three photo rows follow, each with a preview image and
 * tappable gallery or camera icons whose visibility and commands also come from the binding
 * context. Update and Back buttons at the end size themselves by orientation through
 * ProvideOrientationBinding. The named controls are registered in the page's name scope before the
 * scroll view becomes the page content.
 */
#pragma warning disable
using System;
using FFImageLoading.Forms;
using BelveVel.Service;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
namespace BelveVel.Views.New.Philippines
{
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views/New/Philippines/UserPage.xaml")]
	public partial class UserPage : global::Xamarin.Forms.ContentPage
	{
		/// <summary>
		/// The text style reads resources["PseudoTableSectionTextHeight"], so that height must be
		/// added to the dictionary before the style is built.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			resources.Add("PrimaryTextColor", new Color(0.2, 0.2, 0.2, 1.0));
			resources.Add("PseudoTableSectionTitleBackgroundColor", new Color(0, 0, 0, 0.0196078438311815));
			resources.Add("PseudoTableSectionLineBackgroundColor", new Color(0, 0, 0, 0.133333340287209));
			resources.Add("PseudoTableSectionTitleFontSize", 12.0);
			resources.Add("PseudoTableSectionTitleHeight", 60.0);
			resources.Add("PseudoTableSectionTitleLineHeight", 1.0);
			resources.Add("PseudoTableSectionTextHeight", 44.0);
			resources.Add("PseudoTableSectionLineHeight", 1.0);

			var textStyle = new Style(typeof(Label));
			textStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
			textStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			textStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			textStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
			textStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
			textStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap });
			textStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("BaseTextColor") });
			textStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = resources["PseudoTableSectionTextHeight"] });
			resources.Add("PseudoTableSectionTextStyle", textStyle);

			var groupStyle = new Style(typeof(StackLayout));
			groupStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0, 0) });
			groupStyle.Setters.Add(new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Vertical });
			resources.Add("PseudoTableSectionGroupStyle", groupStyle);

			this.Resources = resources;
			this.SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			this.SetBinding(Page.TitleProperty, new Binding("Title"));

			var scrollView = new ScrollView();
			var mainLayout = new StackLayout { Spacing = 0, Padding = new Thickness(0, 0, 0, 0) };

			var header = new StackLayout
			{
				BackgroundColor = new Color(0.776470601558685, 0.431372553110123, 0.0, 1.0),
				Orientation = StackOrientation.Horizontal
			};
			var headerBackButton = new Button
			{
				Text = "Back",
				FontSize = Device.GetNamedSize(NamedSize.Header, typeof(Button)),
				TextColor = Color.White,
				BackgroundColor = new Color(0.776470601558685, 0.431372553110123, 0.0, 1.0),
				WidthRequest = 80,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			headerBackButton.SetBinding(Button.CommandProperty, "BackCommand");
			header.Children.Add(headerBackButton);
			mainLayout.Children.Add(new OnPlatform<View> { iOS = header, Android = new StackLayout() });

			var memberNameSection = CreateSection("Member Name", groupStyle, textStyle, true);
			memberName = new Entry
			{
				WidthRequest = 300,
				HorizontalTextAlignment = TextAlignment.End,
				FontAttributes = FontAttributes.Bold,
				InputTransparent = true
			};
			memberName.SetBinding(Entry.PlaceholderProperty, "Text26");
			memberName.SetBinding(Entry.TextProperty, new Binding("Name", BindingMode.TwoWay));
			memberNameSection.Children.Add(memberName);
			mainLayout.Children.Add(memberNameSection);

			var statusSection = CreateSection("Status", groupStyle, textStyle, true);
			status = new Entry
			{
				WidthRequest = 300,
				HorizontalTextAlignment = TextAlignment.End,
				FontAttributes = FontAttributes.Bold,
				InputTransparent = true,
				IsEnabled = false
			};
			status.SetBinding(Entry.PlaceholderProperty, "Text26");
			status.SetBinding(Entry.TextProperty, new Binding("Status", BindingMode.TwoWay));
			statusSection.Children.Add(status);
			mainLayout.Children.Add(statusSection);

			var passportSection = CreateSection("Passport", groupStyle, textStyle, true);
			passport = new Entry
			{
				Placeholder = "Passport",
				WidthRequest = 300,
				HorizontalTextAlignment = TextAlignment.End,
				Keyboard = Keyboard.Text,
				MaxLength = 10
			};
			passport.SetBinding(Entry.TextProperty, new Binding("Passport", BindingMode.TwoWay));
			passport.Behaviors.Add(new ARCValidationBehavior());
			passportSection.Children.Add(passport);
			mainLayout.Children.Add(passportSection);

			var arcNoSection = CreateSection("ARC No", groupStyle, textStyle, true);
			arcNo = new Entry
			{
				WidthRequest = 300,
				HorizontalTextAlignment = TextAlignment.End,
				Keyboard = Keyboard.Text,
				FontAttributes = FontAttributes.Bold,
				InputTransparent = true
			};
			arcNo.SetBinding(Entry.PlaceholderProperty, "Text28");
			arcNo.SetBinding(Entry.TextProperty, new Binding("ARC", BindingMode.TwoWay));
			arcNoSection.Children.Add(arcNo);
			mainLayout.Children.Add(arcNoSection);

			var arcExpireSection = CreateSection("ARC Expire Date", groupStyle, textStyle, true);
			arcExpire = new DatePicker
			{
				Format = "yyyy/MM/dd",
				WidthRequest = 300,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(DatePicker))
			};
			arcExpire.SetBinding(DatePicker.DateProperty, new Binding("ArcExpireDate", BindingMode.TwoWay));
			var androidDatePicker = new DatePicker
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			androidDatePicker.SetBinding(DatePicker.FormatProperty, "DateFormat");
			androidDatePicker.SetBinding(DatePicker.DateProperty, new Binding("ArcExpireDate", BindingMode.TwoWay));
			arcExpireSection.Children.Add(new OnPlatform<View> { iOS = arcExpire, Android = androidDatePicker });
			mainLayout.Children.Add(arcExpireSection);

			mainLayout.Children.Add(CreateSection("Upload photo front of ARC", groupStyle, textStyle, false));
			var frontRow = CreatePhotoRow("ARCFrontImage", "IsARCFrontSimple", "1");
			frontRow.Children.Add(CreateCommandImage("gallery3", "IsARCFrontPhoto", "PhotoCommand", "ARCFront"));
			frontRow.Children.Add(CreateCommandImage("photo3", "IsARCFrontPhoto", "CameraCommand", "ARCFront"));
			mainLayout.Children.Add(frontRow);

			mainLayout.Children.Add(CreateSection("Upload photo back of ARC", groupStyle, textStyle, false));
			var backRow = CreatePhotoRow("ARCBackImage", "IsARCBackSimple", "2");
			backRow.Children.Add(CreateCommandImage("gallery3", "IsARCBackPhoto", "PhotoCommand", "ARCBack"));
			backRow.Children.Add(CreateCommandImage("photo3", "IsARCBackPhoto", "CameraCommand", "ARCBack"));
			mainLayout.Children.Add(backRow);

			mainLayout.Children.Add(CreateSection("Upload selfie photo with ARC", groupStyle, textStyle, false));
			var selfieRow = CreatePhotoRow("ARCAndPeopleImage", "IsARCAndPeopleSimple", "3");
			var selfieCamera = CreateCommandImage("photo3", "IsARCAndPeoplePhoto", "CameraCommand", "ARCAndPeople");
			selfieCamera.HorizontalOptions = LayoutOptions.CenterAndExpand;
			selfieRow.Children.Add(selfieCamera);
			mainLayout.Children.Add(selfieRow);

			var buttonsLayout = new StackLayout
			{
				Spacing = 10,
				Padding = new Thickness(0, 10, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End
			};
			Grid.SetRow(buttonsLayout, 2);
			buttonsLayout.Children.Add(CreateActionButton("Update", "NextCommand", buttonsLayout, mainLayout, scrollView));
			buttonsLayout.Children.Add(CreateActionButton("Back", "BackCommand", buttonsLayout, mainLayout, scrollView));
			mainLayout.Children.Add(buttonsLayout);

			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			RegisterElementName(nameScope, "memberName", memberName);
			RegisterElementName(nameScope, "status", status);
			RegisterElementName(nameScope, "passport", passport);
			RegisterElementName(nameScope, "arcNo", arcNo);
			RegisterElementName(nameScope, "arcExpire", arcExpire);

			scrollView.Content = mainLayout;
			this.Content = scrollView;
		}

		private static void RegisterElementName(INameScope nameScope, string name, Element element)
		{
			nameScope.RegisterName(name, element);
			// A StyleId that is already set is kept; only a null one takes the registered name.
			if (element.StyleId == null)
			{
				element.StyleId = name;
			}
		}

		private static StackLayout CreateSection(string title, Style groupStyle, Style textStyle, bool withMargin)
		{
			var section = new StackLayout { Style = groupStyle, Orientation = StackOrientation.Vertical };
			// Photo upload headings pass false, so only the form field sections get the 10/5/5/10
			// margin.
			if (withMargin)
			{
				section.Margin = new Thickness(10, 5, 5, 10);
			}
			section.Children.Add(new Label { VerticalOptions = LayoutOptions.Center, Text = title, Style = textStyle });
			return section;
		}

		private static StackLayout CreatePhotoRow(string imagePath, string simpleFlagPath, string tapParameter)
		{
			var row = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 200,
				HeightRequest = 150
			};
			var preview = new CachedImage { WidthRequest = 200, HeightRequest = 120 };
			preview.SetBinding(CachedImage.SourceProperty, imagePath);
			// One flag path drives both visibility and enabled state, so a hidden preview also
			// ignores taps; a visible one sends "1", "2" or "3" to TapCommand.
			preview.SetBinding(VisualElement.IsVisibleProperty, simpleFlagPath);
			preview.SetBinding(VisualElement.IsEnabledProperty, simpleFlagPath);
			var tap = new TapGestureRecognizer { CommandParameter = tapParameter, NumberOfTapsRequired = 1 };
			tap.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");
			preview.GestureRecognizers.Add(tap);
			row.Children.Add(preview);
			return row;
		}

		private static Image CreateCommandImage(string source, string flagPath, string commandPath, string commandParameter)
		{
			var image = new Image
			{
				Source = ImageSource.FromFile(source),
				WidthRequest = 100,
				HeightRequest = 100
			};
			// The gallery and camera icons of a row share one flag, so they appear and disappear
			// together.
			image.SetBinding(VisualElement.IsVisibleProperty, flagPath);
			image.SetBinding(VisualElement.IsEnabledProperty, flagPath);
			var tap = new TapGestureRecognizer { CommandParameter = commandParameter, NumberOfTapsRequired = 1 };
			tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
			image.GestureRecognizers.Add(tap);
			return image;
		}

		private Button CreateActionButton(string text, string commandPath, params object[] parents)
		{
			var button = new Button
			{
				Style = (Style)Application.Current.Resources["PrimaryActionButtonStyle"],
				BackgroundColor = new Color(0.78039217, 0.054901961, 0.054901961, 1),
				VerticalOptions = LayoutOptions.End,
				Text = text
			};
			button.SetBinding(Button.CommandProperty, commandPath);

			// Only landscape widths are given (200 phone, 400 tablet); portrait has no width set
			// here.
			var width = new OnOrientationDouble { LandscapePhone = 200d, LandscapeTablet = 400d };
			button.SetBinding(VisualElement.WidthRequestProperty, ProvideOrientationBinding(width, button, VisualElement.WidthRequestProperty, parents));

			var horizontalOptions = new OnOrientationLayoutOptions
			{
				PortraitPhone = LayoutOptions.Fill,
				LandscapePhone = LayoutOptions.Center,
				PortraitTablet = LayoutOptions.Fill,
				LandscapeTablet = LayoutOptions.Center
			};
			button.SetBinding(View.HorizontalOptionsProperty, ProvideOrientationBinding(horizontalOptions, button, View.HorizontalOptionsProperty, parents));
			return button;
		}

		private Binding ProvideOrientationBinding(IMarkupExtension<Binding> extension, BindableObject target, BindableProperty property, object[] parents)
		{
			// Layout is target first, then parents, then the page last; for the Update button that
			// is button, buttonsLayout, mainLayout, scrollView, page, five slots.
			var objectAndParents = new object[parents.Length + 2];
			objectAndParents[0] = target;
			Array.Copy(parents, 0, objectAndParents, 1, parents.Length);
			objectAndParents[objectAndParents.Length - 1] = this;
			var serviceProvider = new XamlServiceProvider();
			// The chain and target property reach the orientation extension through an
			// IProvideValueTarget service before it produces its Binding.
			serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(objectAndParents, property, NameScope.GetNameScope(this)));
			return extension.ProvideValue(serviceProvider);
		}
	}
}
