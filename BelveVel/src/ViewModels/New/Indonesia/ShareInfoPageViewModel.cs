/*
 * Prepares a share text and image and shares the text through the Share plugin. The constructor
 * starts DefaultShared without awaiting it. That method downloads the default share data, fills
 * its {url} and {invite_code} placeholders from two further service calls when needed, and caches
 * the text and image address in AppData. Shared sends whatever AppData.ShareInfoText holds at that
 * moment, with an empty title and URL.
 */
using Newtonsoft.Json;
using Plugin.Share;
using Plugin.Share.Abstractions;
using BelveVel.Models;
using BelveVel.Service;
using System;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class ShareInfoPageViewModel : ViewModelBase
    {
        public string imageUrl;
        public string ImageUrl
        {
            get { return imageUrl; }
            set { this.SetProperty(ref imageUrl, value); }
        }
        public Prism.Commands.DelegateCommand ShareCommand { get; }
        public Prism.Commands.DelegateCommand BackCommand { get; }
        public ShareInfoPageViewModel(
           Prism.Navigation.INavigationService navigationService,
           Prism.Services.IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            ShareCommand = new Prism.Commands.DelegateCommand(Shared);
            BackCommand = new Prism.Commands.DelegateCommand(OnBack);

            // Not awaited: the constructor returns at once and ImageUrl is set whenever the
            // download finishes. A null result or a failure code leaves ImageUrl unset.
            DefaultShared();
        }

        private async void OnBack()
        {
            await NavigationService.GoBackAsync();
        }

        private async void Shared()
        {
            try
            {
                if (CrossShare.IsSupported)
                {
                    // Sent as is, with no placeholder replacement here. Before DefaultShared
                    // finishes, this is whatever text was cached earlier, which may be null.
                    string msg = AppData.ShareInfoText;
                    var shareMessage = new ShareMessage
                    {
                        Title = "",
                        Text = msg,
                        Url = ""
                    };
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
        private async void DefaultShared()
        {
            var _service = new Data3Service();
            var result = await _service.LoadShareDefaultData(AppData.LoginToken);
            if (result != null)
            {
                if (result.code == "0000")
                {
                    // result.data is turned back into JSON text and parsed into the nested
                    // shareInfoData type.
                    shareInfoData data = JsonConvert.DeserializeObject<shareInfoData>(result.data.ToString());

                    // Fills the placeholders only when no text is cached or the cached one still
                    // holds them. A filled cached text is kept even though new data was just
                    // downloaded.
                    if (string.IsNullOrEmpty(AppData.ShareInfoText) || AppData.ShareInfoText.Contains("{url}") || AppData.ShareInfoText.Contains("{invite_code}"))
                    {
                        var shareLink = "";
                        var inviteCode = "";

                        Data6Service service = new Data6Service();
                        // A null result leaves shareLink empty. A failure code shows the message
                        // and returns before the text or the image address is updated.
                        var resultGetShareLink = await service.GetShareLink();
                        if (resultGetShareLink != null)
                        {
                            if (resultGetShareLink.code == "0000")
                            {
                                AppData.AppShareLink = resultGetShareLink.data.ToString();
                                shareLink = AppData.AppShareLink;
                            }
                            else
                            {
                                await DisplayAlertAsync("1", resultGetShareLink.message);
                                return;
                            }
                        }

                        // Unlike the link call, a failed invite-code call shows nothing and leaves
                        // inviteCode empty.
                        var resultInvite = await _service.GetInviteCode();
                        if (resultInvite != null)
                        {
                            if (resultInvite.code == "0000")
                            {
                                AppData.InviteCode = resultInvite.data.ToString();
                                inviteCode = AppData.InviteCode;
                            }
                        }

                        // For example, with link L and a failed invite call, "Join {url} code
                        // {invite_code}" becomes "Join L code ".
                        data.text = data.text.Replace("{url}", shareLink);
                        data.text = data.text.Replace("{invite_code}", inviteCode);
                        AppData.ShareInfoText = data.text;
                    }

                    // The image address is cached only when nothing is cached; ImageUrl always
                    // shows the cached one.
                    if (string.IsNullOrEmpty(AppData.ShareInfoImageUrl))
                    {
                        AppData.ShareInfoImageUrl = data.url;
                    }
                    ImageUrl = AppData.ShareInfoImageUrl;
                }
            }
        }

        /// <summary>
        /// Shape of the default share data: url becomes the cached image address and text becomes
        /// the share text.
        /// </summary>
        public class shareInfoData
        {
            public string url { get; set; }
            public string text { get; set; }
        }
    }
}
