/*
 * Constructs a Xamarin.Forms content page whose layout is compiled from XAML and loaded on
 * construction.
 */
using BelveVel.Models.JsonResponse;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static BelveVel.Models.Constant;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPreviewPage : ContentPage
    {
        public ScanPreviewPage()
        {
            // Loads the XAML-defined layout; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
