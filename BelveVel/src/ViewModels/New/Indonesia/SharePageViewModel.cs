/*
 * Shows a share image and invite code, and shares a message built from the cached share text. The
 * constructor starts Load and LoadInviteCode without awaiting them, before the commands are
 * created. Load replaces the cached text and image address whenever its download succeeds, and
 * LoadInviteCode downloads the code only when none is cached. Shared fills the text's placeholders
 * at share time and fetches the share link on every call.
 */
using Newtonsoft.Json;
using Plugin.Share;
using Plugin.Share.Abstractions;
using BelveVel.Models;
using BelveVel.Service;
using System;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class SharePageViewModel : ViewModelBase
    {
        public string imageUrl;
        public string ImageUrl
        {
            get { return imageUrl; }
            set { this.SetProperty(ref imageUrl, value); }
        }

        private string inviteCode = null;
        public string InviteCode
        {
            get { return inviteCode; }
            set { this.SetProperty(ref inviteCode, value); }
        }

        public Prism.Commands.DelegateCommand ShareCommand { get; }
        public Prism.Commands.DelegateCommand BackCommand { get; }

        public SharePageViewModel(
            Prism.Navigation.INavigationService navigationService,
            Prism.Services.IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Kembali";
            // Both calls are async void, so they finish after the constructor returns and set
            // their properties then.
            Load();
            LoadInviteCode();
            ShareCommand = new Prism.Commands.DelegateCommand(Shared);
            BackCommand = new Prism.Commands.DelegateCommand(OnBack);
        }

        private async void LoadInviteCode()
        {
            if (string.IsNullOrEmpty(AppData.InviteCode))
            {
                var _service = new Data3Service();
                var result = await _service.GetInviteCode();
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
            var _service = new Data3Service();
            var result = await _service.LoadShareDefaultData(AppData.LoginToken);
            if (result != null)
            {
                if (result.code == "0000")
                {
                    shareInfoData data = JsonConvert.DeserializeObject<shareInfoData>(result.data.ToString());
                    // The raw text, placeholders included, is cached on every successful load,
                    // because Shared does the replacement later.
                    AppData.ShareInfoText = data.text;
                    AppData.ShareInfoImageUrl = data.url;
                }
            }
            // Set even when the download fails, in which case it falls back to the address cached
            // before.
            ImageUrl = AppData.ShareInfoImageUrl;
        }

        private async void OnBack()
        {
            await NavigationService.NavigateAsync("IDRMainPage");
        }

        private async void Shared()
        {
            try
            {
                if (CrossShare.IsSupported)
                {
                    string msg = AppData.ShareInfoText;
                    string url = "https://link.example/share";
                    // If no text is cached yet, Replace throws on the null string and the catch
                    // shows the exception message. A null invite code removes the placeholder, as
                    // String.Replace does with a null new value.
                    msg = msg.Replace("{invite_code}", AppData.InviteCode);

                    var service = new Data6Service();
                    var result = await service.GetShareLink();
                    // A null result keeps the fixed default address in url. A failure code shows
                    // the message and cancels the share.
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

                    msg = msg.Replace("{url}", url);

                    var shareMessage = new ShareMessage
                    {
                        Title = "",
                        Text = msg,
                        Url = url
                    };

                    // When the link already appears in the text, it is not sent again as the URL
                    // field. For example, "Join {url}" becomes "Join L", IndexOf finds L at 5, and
                    // Url is cleared. Text without the placeholder keeps L as the URL.
                    if (msg.IndexOf(url) >= 0)
                    {
                        shareMessage.Url = "";
                    }

                    await CrossShare.Current.Share(shareMessage);
                }
                else
                {
                    await DisplayAlertAsync("1", "96");
                }
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("Peringatan", ex.Message, "Ok");
            }
        }
        /// <summary>
        /// Same shape as the default share data on the info page: url is the image address and text
        /// the share text.
        /// </summary>
        public class shareInfoData
        {
            public string url { get; set; }
            public string text { get; set; }
        }
    }
}
