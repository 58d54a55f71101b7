/*
 * Backs a XAML-defined resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomTabResources : ResourceDictionary
    {
        public CustomTabResources()
        {
            // Loads the XAML-declared resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
