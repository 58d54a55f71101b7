/*
 * Compiled XAML page whose constructor logs an App Center start event, then builds its UI.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using BelveVel.Models;
using Newtonsoft.Json;
using System.Net.Http;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PointPage : ContentPage
	{
		public PointPage ()
		{
			// Logged before InitializeComponent, so it is sent even if XAML loading throws.
			Analytics.TrackEvent("IDRPointPage Start");
			InitializeComponent ();
		}
		
	}
}
