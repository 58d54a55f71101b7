/*
 * Sets up the Prism application: it registers pages with their view models for navigation, opens
 * the login page when initialization runs, and then starts App Center analytics and crash
 * reporting. It also builds, in code, the content of a control template for a round check control.
 * Two grids stacked in the first column hold the unchecked and checked visuals, and a content
 * presenter in the second column shows the templated control's content. The two grids are
 * registered under the names Unchecked and Checked in a name scope on the root, and colors and
 * icon size come from template bindings to the templated parent's properties.
 */
using System;
using Prism;
using Prism.Ioc;
using BelveVel.ViewModels;
using BelveVel.Views;
using Prism.DryIoc;
using Microsoft.AppCenter;
using System.Threading.Tasks;
using BelveVel.Helpers;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using SolviTia.ViewModels.Registration;
using Xamarin.Forms;

namespace BelveVel
{
    public partial class App
    {
        /*
         * The Xamarin Forms XAML Previewer in Visual Studio uses System.Activator.CreateInstance.
         * This imposes a limitation in which the App class must have a default constructor.
         * App(IPlatformInitializer initializer = null) cannot be handled by the Activator.
         */
        public App() : this(null) { }

        /// <summary>
        /// Passes the platform initializer to the Prism base class; it is null when the default
        /// constructor is used.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer) { }
        protected override async Task OnInitializedAsync()
        {
            // Loads this partial class's XAML before the first navigation happens.
            InitializeComponent();

            // Navigation is awaited first, so App Center starts only after the login page
            // navigation completes, and an exception from navigation would skip the start.
            await this.NavigationAsync(PagesHelper.Login);

            AppCenter.Start("android={Your Android App secret here};" + "uwp={Your UWP App secret here};" +
              "ios={Your iOS App secret here}",
              typeof(Analytics), typeof(Crashes));
        }

        /// <summary>
        /// Prism calls this at startup to map page types, with their view models where given, into
        /// the navigation container; a page not registered here cannot be reached by its navigation
        /// name.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // NavigationPage is registered without a view model so it can wrap other pages in a
            // navigation path.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<SignInPage, SignInPageViewModel>();

            containerRegistry.RegisterForNavigation<CreateUserPage, CreateUserPageViewModel>();
            containerRegistry.RegisterForNavigation<NewUserPage, NewUserPageViewModel>();
            containerRegistry.RegisterForNavigation<FinishRegistrationOnboarding1Page, FinishRegistrationOnboarding1PageViewModel>();
            containerRegistry.RegisterForNavigation<FinishRegistrationOnboarding2Page, FinishRegistrationOnboarding2PageViewModel>();
            containerRegistry.RegisterForNavigation<FinishRegistrationVerificationPage, FinishRegistrationVerificationPageViewModel>();

            containerRegistry.RegisterForNavigation<ContractsPage, ContractsPageViewModel>();
        }

        /// <summary>
        /// Builds a new view tree on each call, so each templated control gets its own elements and
        /// name scope.
        /// </summary>
        internal static View CreateCheckTemplateContent()
        {
            var root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Unchecked visual: a 26 by 26 frame whose corner radius of 13, half its size, makes
            // it a circle.
            var uncheckedGrid = new Grid { StyleId = "Unchecked" };
            Grid.SetColumn(uncheckedGrid, 0);
            var uncheckedFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 13,
                WidthRequest = 26,
                HeightRequest = 26,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HasShadow = false
            };
            uncheckedFrame.SetBinding(VisualElement.BackgroundColorProperty, new TemplateBinding("UncheckedBackgroundColor"));
            uncheckedFrame.SetBinding(Frame.BorderColorProperty, new TemplateBinding("UncheckedBorderColor"));
            uncheckedGrid.Children.Add(uncheckedFrame);
            root.Children.Add(uncheckedGrid);

            // Shares column 0 with the unchecked grid, so both draw in the same spot.
            var checkedGrid = new Grid { StyleId = "Checked" };
            Grid.SetColumn(checkedGrid, 0);
            var checkedOuterFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 13,
                WidthRequest = 26,
                HeightRequest = 26,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HasShadow = false,
                BackgroundColor = Color.Transparent
            };
            checkedOuterFrame.SetBinding(Frame.BorderColorProperty, new TemplateBinding("CheckedBorderColor"));
            // Inner disc of 20 with radius 10; with a margin of 3 on each side it fills the 26
            // outer ring (3 + 20 + 3 = 26), leaving a 3-unit band that shows the border color.
            var checkedInnerFrame = new Frame
            {
                Margin = new Thickness(3),
                CornerRadius = 10,
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HasShadow = false,
                BorderColor = Color.Transparent
            };
            checkedInnerFrame.SetBinding(VisualElement.BackgroundColorProperty, new TemplateBinding("CheckedBackgroundColor"));
            checkedOuterFrame.Content = checkedInnerFrame;
            checkedGrid.Children.Add(checkedOuterFrame);

            var checkIcon = new Label
            {
                Text = "\uE93A",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Applied as a dynamic resource, so a later change to the FontIconFill style is picked
            // up.
            checkIcon.SetDynamicResource(VisualElement.StyleProperty, "FontIconFill");
            checkIcon.SetBinding(Label.TextColorProperty, new TemplateBinding("IconColor"));
            checkIcon.SetBinding(Label.FontSizeProperty, new TemplateBinding("IconFontSize"));
            checkedGrid.Children.Add(checkIcon);
            root.Children.Add(checkedGrid);

            // Sits in column 1 beside the circle, and the auto widths size both columns to their
            // content.
            var presenter = new ContentPresenter { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(presenter, 1);
            root.Children.Add(presenter);

            // Gives the root its own name scope so the Unchecked and Checked grids can be looked
            // up by name from within this template.
            var nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(root, nameScope);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("Unchecked", uncheckedGrid);
            ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("Checked", checkedGrid);

            return root;
        }
    }
}
