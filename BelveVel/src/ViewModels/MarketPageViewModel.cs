/*
 * Backs a market page: six tap commands all run the same handler, which resets navigation to the
 * PIN code page, and two labels are looked up once at construction. ShowFamily starts true and is
 * cleared when the current order in AppData exceeds 20000 in total amount.
 */
using System;
using System.Text;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using SkiaSharp;

namespace BelveVel.ViewModels
{
    public class MarketPageViewModel : ViewModelBase
    {
        public DelegateCommand TapCommand { get; set; }
        public DelegateCommand Tap1Command { get; set; }
        public DelegateCommand Tap2Command { get; set; }
        public DelegateCommand Tap3Command { get; set; }
        public DelegateCommand Tap4Command { get; set; }
        public DelegateCommand Tap5Command { get; set; }

        private string text23 = Language.GetString("23");
        public string Text23
        {
            get { return text23; }
            set { SetProperty(ref text23, value); }
        }
        private string text24 = Language.GetString("24");
        public string Text24
        {
            get { return text24; }
            set { SetProperty(ref text24, value); }
        }
        /// <summary>
        /// Decided only in the constructor, so a later change to AppData.Order does not update it.
        /// </summary>
        private bool showFamily = true;
        public bool ShowFamily
        {
            get { return showFamily; }
            set { SetProperty(ref showFamily, value); }
        }
        public MarketPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            TapCommand = new DelegateCommand(Tap);
            Tap1Command = new DelegateCommand(Tap);
            Tap2Command = new DelegateCommand(Tap);
            Tap3Command = new DelegateCommand(Tap);
            Tap4Command = new DelegateCommand(Tap);
            Tap5Command = new DelegateCommand(Tap);
            // Example: a total of 20000 keeps the option shown and 20001 hides it; with no order
            // it stays shown.
            if(AppData.Order!=null  && AppData.Order.TotalAmount > 20000)
            {
                ShowFamily = false;
            }
        }

        private async void Tap()
        {
            // The leading slash makes Prism replace the stack with a new NavigationPage hosting
            // PincodePage.
            await NavigationService.NavigateAsync("/NavigationPage/PincodePage");
        }
    }
}
