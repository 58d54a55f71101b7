/*
 * Popup page whose layout comes from XAML; its close handler pops the topmost popup off the popup
 * navigation stack.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel {

    public partial class CustomActionSheet : PopupPage {
        public CustomActionSheet() {
            InitializeComponent();
        }
        void OnClose(object sender, EventArgs e) {
            // OnClose returns without waiting for the animated pop to finish.
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
