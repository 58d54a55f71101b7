/*
 * Builds a profile form in code and fills its name entry from the signed-in person that
 * AuthService holds. InitializeComponent must run first, because it creates the entries, styles
 * and page resources that the constructor and lifecycle handlers then write to. Each field, photo
 * row and button takes its value and command by binding path, so what the page shows and does
 * depends on its BindingContext. OnDisappearing stashes the passport and residence card text in
 * two fields and blanks the entries. OnAppearing puts them back and rebuilds the name.
 */
using BelveVel.Helpers;
using BelveVel.Service;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    public partial class UserPage : ContentPage
    {
        public UserPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            memberName.Text = "";
            status.Text = "";
            passport.Text = "";
            arcNo.Text = "";
            var source = AuthService.Instance.AuthenticatedPerson;
            // Shows only LastName when FirstName is null, the literal text "Null", or equal to
            // MiddleName: First "Van", Middle "Van", Last "Nguyen" gives "Nguyen", while "An",
            // "Thi", "Le" gives "An Thi Le".
            if (source.FirstName == source.MiddleName || source.FirstName == null || source.FirstName == "Null") memberName.Text = source.LastName;
            else memberName.Text = source.FirstName + " " + source.MiddleName + " " + source.LastName;

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var source = AuthService.Instance.AuthenticatedPerson;
            // Text is bound TwoWay, so these resets also write blanks to the matching
            // BindingContext properties, where it has them, before the saved values are put back
            // below.
            memberName.Text = "";
            status.Text = "";
            passport.Text = "";
            arcNo.Text = "";
            // The saved fields stay null until the page has disappeared once, so on the first
            // appearance both entries stay blank.
            if (savedPassport != null) passport.Text = savedPassport;
            if (savedArcNo != null) arcNo.Text = savedArcNo;
            if (source.FirstName == source.MiddleName || source.FirstName == null || source.FirstName == "Null") memberName.Text = source.LastName;
            else memberName.Text = source.FirstName + " " + source.MiddleName + " " + source.LastName;

            // arcExpire is the picker placed on the page only on iOS.
            arcExpire.Date = Dictionaries.NullStringToBlank(source.ARCExpireDate);

        }

        /// <summary>
        /// These fields keep the passport and residence card text across a disappear and appear
        /// cycle, since OnDisappearing blanks the entries.
        /// </summary>
        string savedPassport;
        string savedArcNo;

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            savedPassport = passport.Text;
            savedArcNo = arcNo.Text;
            memberName.Text = "";
            passport.Text = "";
            arcNo.Text = "";
        }

        /// <summary>
        /// Order matters here. The dictionary must exist before textStyle reads
        /// PseudoTableSectionTextHeight from it, and both styles must be added before CreateSection
        /// calls GetStyle. Otherwise the sections would fall back to application resources or to
        /// null.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "PrimaryTextColor", Color.FromHex("#333333") },
                { "PseudoTableSectionTitleBackgroundColor", Color.FromHex("#05000000") },
                { "PseudoTableSectionLineBackgroundColor", Color.FromHex("#22000000") },
                { "PseudoTableSectionTitleFontSize", 12d },
                { "PseudoTableSectionTitleHeight", 60d },
                { "PseudoTableSectionTitleLineHeight", 1d },
                { "PseudoTableSectionTextHeight", 44d },
                { "PseudoTableSectionLineHeight", 1d }
            };

            var textStyle = new Style(typeof(Label));
            textStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
            textStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            textStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            textStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            textStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
            textStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap });
            textStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("BaseTextColor") });
            textStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = Resources["PseudoTableSectionTextHeight"] });
            Resources.Add("PseudoTableSectionTextStyle", textStyle);

            var groupStyle = new Style(typeof(StackLayout));
            groupStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0, 0) });
            groupStyle.Setters.Add(new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Vertical });
            Resources.Add("PseudoTableSectionGroupStyle", groupStyle);

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var root = new StackLayout { Spacing = 0, Padding = new Thickness(0, 0, 0, 0) };

            // Back bar is shown on iOS only; Android gets an empty placeholder
            var backButton = new Button
            {
                Text = "Quay lại",
                FontSize = Device.GetNamedSize(NamedSize.Header, typeof(Button)),
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#C66E00"),
                WidthRequest = 80,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            backButton.SetBinding(Button.CommandProperty, "BackCommand");
            var backBar = new StackLayout { BackgroundColor = Color.FromHex("#C66E00"), Orientation = StackOrientation.Horizontal };
            backBar.Children.Add(backButton);
            root.Children.Add(Device.RuntimePlatform == Device.iOS ? (View)backBar : new StackLayout());

            var nameSection = CreateSection("Họ tên", true);
            memberName = new Entry { WidthRequest = 300, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold, InputTransparent = true };
            memberName.SetBinding(Entry.PlaceholderProperty, "Text26");
            memberName.SetBinding(Entry.TextProperty, "Name", BindingMode.TwoWay);
            nameSection.Children.Add(CreateFrame(memberName));
            root.Children.Add(nameSection);

            var statusSection = CreateSection("Trạng thái cập nhật", true);
            status = new Entry { WidthRequest = 300, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold, InputTransparent = true, IsEnabled = false };
            status.SetBinding(Entry.PlaceholderProperty, "Text26");
            status.SetBinding(Entry.TextProperty, "Status", BindingMode.TwoWay);
            statusSection.Children.Add(status);
            root.Children.Add(statusSection);

            var passportSection = CreateSection("Số hộ chiếu", true);
            passport = new Entry { Placeholder = "Passport", WidthRequest = 300, HorizontalTextAlignment = TextAlignment.End, Keyboard = Keyboard.Text, MaxLength = 10 };
            passport.SetBinding(Entry.TextProperty, "Passport", BindingMode.TwoWay);
            passport.Behaviors.Add(new ARCValidationBehavior());
            passportSection.Children.Add(passport);
            root.Children.Add(passportSection);

            var arcSection = CreateSection("Số thẻ cư trú", true);
            arcNo = new Entry { WidthRequest = 300, HorizontalTextAlignment = TextAlignment.End, Keyboard = Keyboard.Text, FontAttributes = FontAttributes.Bold, InputTransparent = true };
            arcNo.SetBinding(Entry.PlaceholderProperty, "Text28");
            arcNo.SetBinding(Entry.TextProperty, "ARC", BindingMode.TwoWay);
            arcSection.Children.Add(CreateFrame(arcNo));
            root.Children.Add(arcSection);

            var expireSection = CreateSection("Thời hạn thẻ cư trú", true);
            arcExpire = new DatePicker { Format = "yyyy/MM/dd", WidthRequest = 300, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(DatePicker)) };
            arcExpire.SetBinding(DatePicker.DateProperty, "ArcExpireDate", BindingMode.TwoWay);
            var androidExpire = new DatePicker { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            androidExpire.SetBinding(DatePicker.FormatProperty, "DateFormat");
            androidExpire.SetBinding(DatePicker.DateProperty, "ArcExpireDate", BindingMode.TwoWay);
            expireSection.Children.Add(Device.RuntimePlatform == Device.iOS ? arcExpire : androidExpire);
            root.Children.Add(expireSection);

            root.Children.Add(CreateSection("Tải mặt trước ảnh thẻ cư trú", false));
            root.Children.Add(CreatePhotoRow("ARCFrontImage", "IsARCFrontSimple", "1", "IsARCFrontPhoto", "ARCFront", true));

            root.Children.Add(CreateSection("Tải mặt sau ảnh thẻ cư trú", false));
            root.Children.Add(CreatePhotoRow("ARCBackImage", "IsARCBackSimple", "2", "IsARCBackPhoto", "ARCBack", true));

            root.Children.Add(CreateSection("Chụp ảnh chân dung của bạn", false));
            root.Children.Add(CreatePhotoRow("ARCAndPeopleImage", "IsARCAndPeopleSimple", "3", "IsARCAndPeoplePhoto", "ARCAndPeople", false));

            var actions = new StackLayout
            {
                Spacing = 10,
                Padding = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(actions, 2);
            actions.Children.Add(CreateActionButton("Gửi đi", "NextCommand"));
            actions.Children.Add(CreateActionButton("Thay số điện thoại mới", "ChangeCommand"));
            actions.Children.Add(CreateActionButton("Quay lại", "BackCommand"));
            root.Children.Add(actions);

            Content = new ScrollView { Content = root };
        }

        Style GetStyle(string key)
        {
            // Page resources take precedence over application ones. A key found in neither gives
            // null and leaves the default look, while a key holding something other than a Style
            // throws InvalidCastException.
            if (Resources.TryGetValue(key, out var value) || Application.Current.Resources.TryGetValue(key, out value))
                return (Style)value;
            return null;
        }

        StackLayout CreateSection(string title, bool withMargin)
        {
            var section = new StackLayout { Style = GetStyle("PseudoTableSectionGroupStyle"), Orientation = StackOrientation.Vertical };
            if (withMargin)
                section.Margin = new Thickness(10, 5, 5, 10);
            section.Children.Add(new Label { VerticalOptions = LayoutOptions.Center, Text = title, Style = GetStyle("PseudoTableSectionTextStyle") });
            return section;
        }

        Frame CreateFrame(View content)
        {
            return new Frame { CornerRadius = 6, Padding = new Thickness(0), HasShadow = false, BorderColor = Color.Transparent, Content = content };
        }

        /// <summary>
        /// The preview shows while previewFlag is true and sends TapCommand with previewParameter.
        /// The gallery and camera icons show while photoFlag is true and send their own command
        /// with photoParameter. Without a gallery icon, the camera is centred on its own.
        /// </summary>
        StackLayout CreatePhotoRow(string imagePath, string previewFlag, string previewParameter, string photoFlag, string photoParameter, bool withGallery)
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 200,
                HeightRequest = 150
            };

            var preview = new FFImageLoading.Forms.CachedImage { WidthRequest = 200, HeightRequest = 120 };
            preview.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, imagePath);
            preview.SetBinding(VisualElement.IsVisibleProperty, previewFlag);
            preview.SetBinding(VisualElement.IsEnabledProperty, previewFlag);
            preview.GestureRecognizers.Add(CreateTap("TapCommand", previewParameter));
            row.Children.Add(preview);

            if (withGallery)
                row.Children.Add(CreateIcon("gallery2", photoFlag, "PhotoCommand", photoParameter));

            var camera = CreateIcon("photo2", photoFlag, "CameraCommand", photoParameter);
            if (!withGallery)
                camera.HorizontalOptions = LayoutOptions.CenterAndExpand;
            row.Children.Add(camera);

            return row;
        }

        Image CreateIcon(string source, string flagPath, string commandPath, string parameter)
        {
            var icon = new Image { Source = source, WidthRequest = 100, HeightRequest = 100 };
            icon.SetBinding(VisualElement.IsVisibleProperty, flagPath);
            icon.SetBinding(VisualElement.IsEnabledProperty, flagPath);
            icon.GestureRecognizers.Add(CreateTap(commandPath, parameter));
            return icon;
        }

        TapGestureRecognizer CreateTap(string commandPath, string parameter)
        {
            var tap = new TapGestureRecognizer { CommandParameter = parameter, NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        Button CreateActionButton(string text, string commandPath)
        {
            var button = new Button
            {
                Style = GetStyle("PrimaryActionButtonStyle"),
                BackgroundColor = Color.FromHex("#C70E0E"),
                VerticalOptions = LayoutOptions.End,
                Text = text
            };
            button.SetBinding(Button.CommandProperty, commandPath);
            BindOnOrientation(button, VisualElement.WidthRequestProperty, new UXDivers.Grial.OnOrientationDouble
            {
                LandscapePhone = 200,
                LandscapeTablet = 400
            });
            BindOnOrientation(button, View.HorizontalOptionsProperty, new UXDivers.Grial.OnOrientationLayoutOptions
            {
                PortraitPhone = LayoutOptions.Fill,
                LandscapePhone = LayoutOptions.Center,
                PortraitTablet = LayoutOptions.Fill,
                LandscapeTablet = LayoutOptions.Center
            });
            return button;
        }

        /// <summary>
        /// Calls the markup extension as XAML would, handing it a service provider that names the
        /// target object and property, then applies the Binding it returns.
        /// </summary>
        void BindOnOrientation(BindableObject target, BindableProperty property, IMarkupExtension<Binding> extension)
        {
            var binding = extension.ProvideValue(new ValueTargetProvider(target, property));
            target.SetBinding(property, binding);
        }

        sealed class ValueTargetProvider : IServiceProvider, IProvideValueTarget
        {
            public ValueTargetProvider(object targetObject, object targetProperty)
            {
                TargetObject = targetObject;
                TargetProperty = targetProperty;
            }

            public object TargetObject { get; }

            public object TargetProperty { get; }

            public object GetService(Type serviceType)
            {
                // Only IProvideValueTarget is offered; an extension asking for any other service
                // gets null.
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
