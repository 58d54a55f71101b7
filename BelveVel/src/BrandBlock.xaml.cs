/*
 * Reusable Xamarin.Forms view that adds no behavior beyond its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel
{
    public partial class BrandBlock : ContentView
    {
        public BrandBlock()
        {
            // Builds the XAML-declared children, which are null until this runs.
            InitializeComponent();
        }
    }
}
