/*
 * Prepares share text and an image for a share page and hands the text to the system share sheet.
 * DefaultShared runs from the constructor without being awaited. It loads the default text and
 * image address, fills {url} and {invite_code} from two more service calls and caches the results
 * in AppData. Shared later sends whatever text the cache holds at tap time.
 */
using System;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Forms;
using Plugin.Share;
using Plugin.Share.Abstractions;

namespace BelveVel.ViewModels.New.Philippines
{
    public class ShareInfoPageViewModel : ViewModelBase
    {
        public string imageUrl;
        public string ImageUrl
        {
            get { return imageUrl; }
            set { SetProperty(ref imageUrl, value); }
        }

        public DelegateCommand ShareCommand { get; }

        public DelegateCommand BackCommand { get; }

        public ShareInfoPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            ShareCommand = new DelegateCommand(Shared);
            BackCommand = new DelegateCommand(OnBack);

            // Not awaited: the commands exist and the page can appear before ImageUrl is set.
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
                // Without platform share support, an alert is shown and nothing is shared.
                if (!CrossShare.IsSupported)
                {
                    await DisplayAlertAsync("1", "96");
                    return;
                }

                // Uses the cached text as DefaultShared left it. Title and Url stay empty, so any
                // link travels only inside the text.
                string msg = AppData.ShareInfoText;

                ShareMessage message = new ShareMessage()
                {
                    Title = "",
                    Text = msg,
                    Url = "",
                };

                await CrossShare.Current.Share(message);
            }
            catch (Exception err)
            {
                // Errors appear in a plain alert with the exception message rather than through
                // ErrorNotice.
                await DialogService.DisplayAlertAsync("Peringatan", err.Message, "Ok");
            }
        }

        /// <summary>
        /// Builds the share text only when none is cached or the cached one still holds
        /// placeholders: gets the link and invite code and fills the {url} and {invite_code}
        /// placeholders. The image URL is cached only when none is, and always shown.
        /// </summary>
        private async void DefaultShared()
        {
            Data3Service service = new Data3Service();

            // A null result or a code other than "0000" leaves the cache and ImageUrl untouched,
            // with no alert.
            Result result = await service.LoadShareDefaultData(AppData.LoginToken);

            if (result != null)
            {
                if (result.code == "0000")
                {
                    // data is turned back into JSON text and parsed into shareInfoData.
                    shareInfoData info = JsonConvert.DeserializeObject<shareInfoData>(result.data.ToString());

                    if (String.IsNullOrEmpty(AppData.ShareInfoText) || AppData.ShareInfoText.Contains("{url}") || AppData.ShareInfoText.Contains("{invite_code}"))
                    {

                        string url = "";
                        string InviteCode = "";

                        Data6Service shareservice = new Data6Service();

                        // A failing code stops the method after an alert, so neither the text nor
                        // the image URL is updated. A null result leaves url empty and continues.
                        Result linkResult = await shareservice.GetShareLink();

                        if (linkResult != null)
                        {
                            if (linkResult.code == "0000")
                            {
                                AppData.AppShareLink = linkResult.data.ToString();
                                url = AppData.AppShareLink;
                            }
                            else
                            {
                                await DisplayAlertAsync("1", linkResult.message);

                                return;
                            }
                        }

                        

                        // A failure here is silent and leaves the invite code empty.
                        Result inviteResult = await service.GetInviteCode();

                        if (inviteResult != null)
                        {
                            if (inviteResult.code == "0000")
                            {
                                AppData.InviteCode = inviteResult.data.ToString();
                                InviteCode = AppData.InviteCode;
                            }
                        }

                        // Every occurrence of each placeholder is replaced. "Join {url} with
                        // {invite_code}" with link L and code C becomes "Join L with C"; an empty
                        // value just removes the placeholder.
                        info.text = info.text.Replace("{url}", url);
                        info.text = info.text.Replace("{invite_code}", InviteCode);
                        AppData.ShareInfoText = info.text;
                    }

                    if (String.IsNullOrEmpty(AppData.ShareInfoImageUrl))
                    {
                        AppData.ShareInfoImageUrl = info.url;
                    }
                    ImageUrl = AppData.ShareInfoImageUrl;
                }
            }
        }

        /// <summary>
        /// Target of the JSON parse: url becomes the cached share image address, and text the share
        /// message that may hold placeholders.
        /// </summary>
        public class shareInfoData
        {
            public string url { get; set; }
            public string text { get; set; }
        }
    }
}
