/*
 * Shows each item of PaymentList as a horizontal progress bar, using a row template built in code
 * once InitializeComponent has loaded the XAML.
 */
using System;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json;
using Prism.Navigation;
using BelveVel.Helpers;
using BelveVel.Models.Main;
using BelveVel.Models.New.Vietnam;
using BelveVel.Resources;
using BelveVel.Services.MyService;
using BelveVel.ViewModels.New.Vietnam;
using Syncfusion.ListView.XForms;
using Syncfusion.SfTabView.XForms;
using Xamarin.Forms;

namespace BelveVel.Views.New.Vietnam
{
    public partial class OrderListPage : ContentPage
    {
        /// <summary>
        /// Chains to the tab-item constructor with null, so both constructors share one setup path.
        /// </summary>
        public OrderListPage() : this(null)
        {

        }

        public OrderListPage(SfTabItem item)
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates PaymentList from the XAML.
            PaymentList.DataTemplate = LoadDataTemplate();
        }

        private Syncfusion.SfTabView.XForms.SfTabItem VietnamChatSftabItem { get; set; }

        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var progressBar = new ProgressBar
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                // ProgressBar takes values from 0 to 1, so a Progress of 0.5 fills half the bar.
                progressBar.SetBinding(ProgressBar.ProgressProperty, new Binding("Progress"));
                return progressBar;

            });
        }

    }
}
