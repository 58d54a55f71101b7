/*
 * Page code-behind that logs an App Center start event before building its XAML layout.
 */
using Xamarin.Forms;
using BelveVel.Models;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views
{
    public partial class RecipientPage : ContentPage
    {
		public RecipientPage()
		{
            Analytics.TrackEvent("RecipientPage Start");

            InitializeComponent();
		}
	}
}
