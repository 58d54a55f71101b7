/*
 * Page that logs an analytics event on creation and shades every second list cell gray as cells
 * appear.
 */
using System;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipientPage : ContentPage
    {
        /// <summary>
        /// Flips on each cell appearance, so shading follows appearance order rather than item
        /// position.
        /// </summary>
        bool isRowEven;
        public RecipientPage()
        {
            Analytics.TrackEvent("VNDRecipientPage Start");
            InitializeComponent();
        }
        void Cell_OnAppearing(object sender, EventArgs e)
        {
            if (isRowEven)
                if (((ViewCell)sender).View != null)
                    ((ViewCell)sender).View.BackgroundColor = Color.Gray;
            // Toggled even when the cell has no view, keeping the alternation count intact.
            isRowEven = !isRowEven;
        }
    }
}
