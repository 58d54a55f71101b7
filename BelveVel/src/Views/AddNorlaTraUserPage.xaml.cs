/*
 * Backs a Xamarin.Forms page whose XAML is compiled at build time; the constructor only builds its
 * layout.
 */
using Prism.Navigation;
using BelveVel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNorlaTraUserPage : ContentPage
    {
        public AddNorlaTraUserPage()
        {
            // Creates the controls declared in the XAML, so it must run before any code touches
            // them.
            InitializeComponent();
        }
    }
}
