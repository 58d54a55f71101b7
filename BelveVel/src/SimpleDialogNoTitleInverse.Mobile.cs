/*
 * Code-behind for a popup dialog that builds its XAML-defined layout and closes through the popup
 * plugin's navigation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimpleDialogNoTitleInverse
    {
        public SimpleDialogNoTitleInverse()
        {
            InitializeComponent();
        }

        void OnClose(object sender, EventArgs e)
        {
            // Removes whichever popup is topmost on the stack, without awaiting the returned task.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
    }
}
