/*
 * Builds the invite text to share and shows the share image. On construction DefaultShared loads
 * the default share data and fills the {url} and {invite_code} placeholders with the share link
 * and invite code. It keeps the text, image URL, link and code in AppData, where
 * SharePageViewModel reads and writes the same values. The share command sends
 * AppData.ShareInfoText through the share plugin.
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
using Xamarin.Forms;
using BelveVel.ViewModels;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class ShareInfoPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Shape of the default share data: url becomes the share image URL, and text is the
        /// message template with its placeholders.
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

        public DelegateCommand ShareCommand { get; }
        public DelegateCommand BackCommand { get; }

        public ShareInfoPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            ShareCommand = new DelegateCommand(Shared);
            BackCommand = new DelegateCommand(OnBack);
            // DefaultShared is async void, so the constructor returns before the data arrives;
            // ImageUrl is set later and raises its change notice then.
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
                if (!CrossShare.IsSupported)
                {
                    await DisplayAlertAsync("1", "96");
                    return;
                }
                var msg = AppData.ShareInfoText;

                // Title and URL are left empty, so only the text is shared.
                var shareMsg = new ShareMessage
                {
                    Title = "",
                    Text = msg,
                    Url = "",
                };
                await CrossShare.Current.Share(shareMsg);
            }
            catch (Exception e)
            {
                // Any failure is shown as an alert carrying the exception message.
                await DialogService.DisplayAlertAsync("Peringatan", e.Message, "Ok");
            }
        }

        /// <summary>
        /// Does anything only when the default data request returns code "0000". On a null result
        /// or any other code, nothing changes and ImageUrl stays unset.
        /// </summary>
        private async void DefaultShared()
        {
            Data3Service service = new Data3Service();
            Result result = await service.LoadShareDefaultData(AppData.LoginToken);
            if (result != null && result.code == "0000")
            {
                shareInfoData info = JsonConvert.DeserializeObject<shareInfoData>(result.data.ToString());

                // The text is built only once per session: an existing filled ShareInfoText is kept,
                // while one still holding placeholders is built again.
                if (string.IsNullOrEmpty(AppData.ShareInfoText) || AppData.ShareInfoText.Contains("{url}") || AppData.ShareInfoText.Contains("{invite_code}"))
                {
                    var url = "";
                    var InviteCode = "";

                    Data6Service service1 = new Data6Service();
                    result = await service1.GetShareLink();
                    // A null link result leaves url empty, so {url} is removed from the text. A
                    // non-"0000" code shows the server message and returns before the text, the
                    // stored image URL or ImageUrl is set.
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

                    result = await service.GetInviteCode();
                    // A failed invite-code request is not reported, and the empty code then
                    // replaces {invite_code}.
                    if (result != null && result.code == "0000")
                    {
                        AppData.InviteCode = result.data.ToString();
                        InviteCode = AppData.InviteCode;
                    }
                    // For example, the template "Code {invite_code} at {url}" with code "X1" and
                    // link "L" becomes "Code X1 at L", which is then stored.
                    info.text=info.text.Replace("{url}", url);
                    info.text=info.text.Replace("{invite_code}", InviteCode);
                    AppData.ShareInfoText = info.text;
                }

                // The stored image URL is set only when it was empty; ImageUrl always shows the
                // stored one.
                if (string.IsNullOrEmpty(AppData.ShareInfoImageUrl))
                {
                    AppData.ShareInfoImageUrl = info.url;
                }
                ImageUrl = AppData.ShareInfoImageUrl;
            }
        }

    }
}
