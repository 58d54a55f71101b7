/*
 * Resource dictionary whose theme resources come from its compiled XAML, loaded when constructed.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAppTheme : ResourceDictionary
    {
        public MyAppTheme()
        {
            // Loads the XAML-defined entries into this dictionary; without it the dictionary stays
            // empty.
            InitializeComponent()
            ;
        }
    }
}
