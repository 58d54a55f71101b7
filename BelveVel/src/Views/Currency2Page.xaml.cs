/*
 * Builds a XAML-defined page, logs a start event before the layout loads, then sets its icon and
 * localized title.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class Currency2Page : ContentPage
    {
        public Currency2Page()
        {
            Analytics.TrackEvent("Currency2Page Start");
            InitializeComponent();
            IconImageSource = "exchange";
            // The title text is looked up by key.
            Title = Models.Language.GetString("135");
        }
    }
}
