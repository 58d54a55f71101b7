/*
 * Popup page compiled from its XAML, which closes itself through the shared popup navigation
 * stack.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IrregularDialog : PopupPage
    {
        public IrregularDialog()
        {
            InitializeComponent();
        }

        void OnClose(object sender, EventArgs e)
        {
            // Passing true animates the pop; the task isn't awaited, so the handler returns
            // immediately.
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
