/*
 * Builds a data template for the order list page in which each item shows a progress bar that
 * stretches horizontally and is bound to that item's Progress value.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveVel.Models;
using Prism.Navigation;

namespace BelveVel.Views.New.Philippines
{
    public partial class OrderListPage : ContentPage
    {
        private static DataTemplate CreateProgressTemplate()
        {
            return new DataTemplate(() =>
            {
                var progressBar = new ProgressBar
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                // The path is read from each item's BindingContext, so items need a Progress
                // property; the bar is empty at 0 and full at 1.
                progressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");
                return progressBar;
            });
        }
    }
}
