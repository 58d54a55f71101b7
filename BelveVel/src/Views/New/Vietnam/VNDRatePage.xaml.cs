/*
 * Code-behind for the rate page that hands its two entry controls to the bound RatePageViewModel,
 * which checks their focus to tell which entry the user is editing.
 */
using System.ComponentModel;
using BelveVel.ViewModels.New.Vietnam;
using BelveVel.ViewModels.New;
using BelveVel.Effects;
using BelveVel.Models;
using Xamarin.Forms;
using BelveVel.Service;

namespace BelveVel.Views.New.Vietnam
{
    [DesignTimeVisible(false)]
    public partial class RatePage : ContentPage
    {
        public RatePage()
        {
            InitializeComponent();
            // BindingContext must already be a RatePageViewModel once InitializeComponent returns;
            // otherwise the next line throws NullReferenceException.
            RatePageViewModel viewModel = BindingContext as RatePageViewModel;
            viewModel.entry1 = Entry1;
            viewModel.entry2 = Entry2;
        }
    }
}
