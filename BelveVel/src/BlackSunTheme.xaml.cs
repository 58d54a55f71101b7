/*
 * Code-behind for a XAML theme whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlackSunTheme
    {
        public BlackSunTheme()
        {
            // Builds this instance from its XAML markup when it is constructed.
            InitializeComponent();
        }
    }
}
