/*
 * Builds the member page: logs an App Center start event, loads its XAML, then sets its icon and
 * localized title.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.Models;
using Prism.Mvvm;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class MemberPage : ContentPage
    {
        public MemberPage()
        {
            Analytics.TrackEvent("MemberPage Start");

            InitializeComponent();

            // Set after InitializeComponent so these values override any set in the XAML.
            this.IconImageSource = "member";

            this.Title = Language.GetString("133");
        }
    }
}
