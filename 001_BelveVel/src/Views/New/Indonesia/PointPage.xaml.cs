using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using BelveVel.Graphical;
using BelveVel.Models;
using Newtonsoft.Json;
using BelveVel.Helpers;
using Syncfusion.SfListView.XForms;
using Syncfusion.SfChat.XForms;
using System.Net.Http;
using BelveVel.Services;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PointPage : ContentPage
	{
		/// <summary>
		/// Sets no BindingContext; the XAML bindings stay empty until one is assigned.
		/// </summary>
		public PointPage ()
		{
			// Tracked before InitializeComponent, so the event is recorded even if building the
			// XAML throws.
			Analytics.TrackEvent("IDRPointPage Start");
			InitializeComponent ();
		}
		
	}
}
