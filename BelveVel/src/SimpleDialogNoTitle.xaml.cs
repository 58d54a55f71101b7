/*
 * A popup page with no title that closes through the shared popup navigation stack.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;

namespace BelveVel
{
    public partial class SimpleDialogNoTitle : PopupPage
    {
        public SimpleDialogNoTitle()
        {
            InitializeComponent();
        }

        void OnClose(object sender, EventArgs e)
        {
            // Removes the topmost popup, which is this page only if it was the last popup pushed.
            PopupNavigation.Instance.PopAsync();
        }
    }
}
