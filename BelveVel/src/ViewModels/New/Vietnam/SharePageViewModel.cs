/*
 * Shows the share image and invite code, and shares an invite message. On construction, Load
 * fetches the default share data into AppData and LoadInviteCode fills the invite code, reusing
 * AppData.InviteCode when it is set. Both are async void and finish after the constructor returns.
 * Shared fills the stored template with the invite code and a freshly fetched share link before
 * handing it to the share plugin.
 */
using BelveVel.Models;
using BelveVel.Service;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using Plugin.Share;
using Plugin.Share.Abstractions;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class SharePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Same data shape as in ShareInfoPageViewModel: url is the image URL and text is the
        /// message template.
        /// </summary>
        public class shareInfoData
        {
            public string url { get; set; }

            public string text { get; set; }
        }

        public string imageUrl;
        public string ImageUrl
        {
            get { return imageUrl; }
            set { SetProperty(ref imageUrl, value); }
        }

        private string inviteCode;
        public string InviteCode
        {
            get { return inviteCode; }
            set { SetProperty(ref inviteCode, value); }
        }

        public DelegateCommand ShareCommand { get; }
        public DelegateCommand BackCommand { get; }

        public SharePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // Both loads start before the commands are assigned, and each runs synchronously only
            // up to its first await.
            Load();
            LoadInviteCode();

            ShareCommand = new DelegateCommand(Shared);
            BackCommand = new DelegateCommand(OnBack);
        }

        /// <summary>
        /// Requests the invite code only when AppData has none, and caches it there. A null or
        /// non-"0000" result leaves InviteCode unset without any message.
        /// </summary>
        private async void LoadInviteCode()
        {
            if (string.IsNullOrEmpty(AppData.InviteCode))
            {
                Data3Service service = new Data3Service();
                Result result = await service.GetInviteCode();
                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        AppData.InviteCode = result.data.ToString();
                        InviteCode = AppData.InviteCode;
                    }
                }
            }
            else
            {
                InviteCode = AppData.InviteCode;
            }
        }

        private async void Load()
        {
            Data3Service service = new Data3Service();
            Result result = await service.LoadShareDefaultData(AppData.LoginToken);
            if (result != null)
            {
                if (result.code == "0000")
                {
                    shareInfoData info = JsonConvert.DeserializeObject<shareInfoData>(result.data.ToString());

                    // Always overwrites the stored text with the raw template, placeholders still
                    // inside, which ShareInfoPageViewModel then fills again.
                    AppData.ShareInfoText = info.text;
                    AppData.ShareInfoImageUrl = info.url;
                }
            }
            // Set even when the request failed, so an image stored by an earlier load is still
            // shown.
            ImageUrl = AppData.ShareInfoImageUrl;
        }

        private async void OnBack()
        {
            // Navigates forward to VNDMainPage instead of going back.
            await NavigationService.NavigateAsync("VNDMainPage");
        }

        private async void Shared()
        {
            try
            {
                if (!CrossShare.IsSupported)
                {
                    await DisplayAlertAsync("1", "96");
                    return;
                }
                var msg = AppData.ShareInfoText;
                // Built-in default link, used when GetShareLink returns null. A result with any
                // code other than "0000" shows its message and stops sharing.
                var url = "https://reurl.cc/NXWMm";
                msg = msg.Replace("{invite_code}", AppData.InviteCode);
                Data6Service service = new Data6Service();
                Result result = await service.GetShareLink();
                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        AppData.AppShareLink = result.data.ToString();
                        url = AppData.AppShareLink;
                    }
                    else
                    {
                        await DisplayAlertAsync("1", result.message);
                        return;
                    }
                }
                // {invite_code} is filled before the link request and {url} after it, so both
                // placeholders are replaced by the time the message is built.
                msg = msg.Replace("{url}", url);

                var shareMsg = new ShareMessage
                {
                    Title = "",
                    Text = msg,
                    Url = url,
                };
                // When the link already appears in the text, the separate URL is cleared so it is
                // not shared twice. For example, the template "Join {url}" becomes "Join " plus
                // the link, and Url ends up empty. A template without {url} keeps the link in Url.
                if (msg.IndexOf(url) >= 0)
                {
                    shareMsg.Url = "";
                }

                await CrossShare.Current.Share(shareMsg);
            }
            catch (Exception e)
            {
                // Exceptions go to ErrorNotice.Notice with a fixed title and the exception
                // message.
                await ErrorNotice.Notice(DialogService, "Cảnh cáo", e.Message, NavigationService);
            }
        }
    }
}
