/*
 * Logs an App Center start event, builds the XAML layout, then titles the page.
 */
using Xamarin.Forms;
using BelveVel.Models;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views
{
    public partial class Recipient4Page : ContentPage
    {

		public Recipient4Page()
		{
			Analytics.TrackEvent("Recipient4Page Start");

			InitializeComponent();

			// Set after InitializeComponent, so it replaces any title the XAML gives.
			Title = "ข้อมูลผู้รับ";
		}
	}


}
