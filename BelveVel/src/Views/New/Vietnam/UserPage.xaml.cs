/*
 * Content page whose only behavior is building its layout from compiled XAML when constructed.
 */
namespace BelveVel.Views.New.Vietnam
{
    using SignaturePad.Forms;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPage : ContentPage
    {
        public UserPage()
        {
            // Until this runs, the page has no content and its named XAML elements are null.
            InitializeComponent();
        }
    }
}
