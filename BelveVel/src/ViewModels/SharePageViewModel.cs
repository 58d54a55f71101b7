/*
 * Shows localized labels and the user's invite code, and shares an invitation message through the
 * platform share sheet. The message text comes from language key "97", with the placeholder
 * "{AppData.InviteCode}" replaced by the current code.
 */
using Plugin.Share;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using System;
using System.Text;
using Clipboard = Xamarin.Essentials.Clipboard;

namespace BelveVel.ViewModels
{
    public class SharePageViewModel : ViewModelBase
    {
        public string Text98 { get => text98; set => SetProperty(ref text98, value); }
        public string Text99 { get => text99; set => SetProperty(ref text99, value); }
        public string Text162 { get => text162; set => SetProperty(ref text162, value); }

        public String InviteCode { get => inviteCode; set => SetProperty(ref inviteCode, value); }
        public DelegateCommand ShareCommand { get; }

        private string text98 = Language.GetString("98");
        private string text99 = Language.GetString("99");
        private string text162 = Language.GetString("162");
        private string inviteCode;
        /// <summary>
        /// The displayed code is copied from AppData once, at construction.
        /// </summary>
        public SharePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            InviteCode = AppData.InviteCode;
            ShareCommand = new DelegateCommand(Shared);

            
        }

        private async void Shared() 
        {
            try
            {
                // On platforms without share support, this shows alert "96" and stops.
                if (!CrossShare.IsSupported)
                {
                    await DisplayAlertAsync("1", "96");
                    return;
                }
                var t = Language.GetString("97");
                // Only that exact placeholder is replaced, taken from AppData rather than the
                // bound property. For example, "Code {AppData.InviteCode}" with code "AB12"
                // becomes "Code AB12"; text without the placeholder is shared unchanged.
                t = t.Replace("{AppData.InviteCode}", AppData.InviteCode);
                await CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage
                {
                    Title = "",
                    Text = t,
                    Url = "https://invite.example/app"
                });
            }
            catch (Exception ex)
            {
                // Any exception from the share call is shown as its message.
                await DialogService.DisplayAlertAsync("Peringatan", ex.Message, "Ok");
            }
        }
    }
}
