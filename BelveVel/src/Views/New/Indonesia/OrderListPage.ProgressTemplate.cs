/*
 * Builds a list item template that shows a full-width, vertically centred progress bar whose fill
 * follows each item's Progress value.
 */
using System;
using ThreadingTasks = System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

using BelveVel.Resx;

using UXDivers.Grial;

using Models = BelveVel.Models.NewModel;
using CachedData = BelveVel.Static.CachedData;
using Extensions = BelveVel.Extension.Extension;
using Constants = BelveVel.Static.Constants;
using Device = Xamarin.Forms.Device;
using DynamicResource = Xamarin.Forms.Xaml.DynamicResourceExtension;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderListPage : ContentPage
    {
        private static DataTemplate CreateProgressTemplate()
        {
            // The factory runs each time the list needs a cell, so every item gets its own
            // ProgressBar.
            return new DataTemplate(() =>
            {
                var progressBar = new ProgressBar
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                // The path resolves against the item's BindingContext; Progress runs from 0 to 1,
                // so 0.25 fills a quarter of the bar.
                progressBar.SetBinding(ProgressBar.ProgressProperty, "Progress");
                return progressBar;
            });
        }
    }
}
