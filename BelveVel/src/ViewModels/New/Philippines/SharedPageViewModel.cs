/*
 * Shows the share image, localized labels and the user's invite code, and shares a message built
 * from cached text with the invite code and a freshly fetched link filled in. Load and
 * LoadInviteCode start from the constructor without being awaited and run side by side. Each
 * writes its result into AppData, which Shared later reads.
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
    public class SharedPageViewModel : ViewModelBase
    {
        public string imageUrl;
        public string ImageUrl
        {
            get { return imageUrl;}
            set { SetProperty(ref imageUrl, value); }
        }

        /// <summary>
        /// Localized label text is read once, when the view model is created.
        /// </summary>
        private string text98 = Language.GetString("98");
        public string Text98
        {
            get { return text98; }
            set { SetProperty(ref text98, value); }
        }

        private string text99 = Language.GetString("99");
        public string Text99
        {
            get { return text99; }
            set { SetProperty(ref text99, value); }
        }

        private string text162 = Language.GetString("162");
        public string Text162
        {
            get { return text162; }
            set { SetProperty(ref text162, value); }
        }

        private string inviteCode;

        public string InviteCode
        {
            get { return inviteCode; }
            set { SetProperty(ref inviteCode, value); }
        }

        public DelegateCommand ShareCommand { get; }

        public DelegateCommand BackCommand { get; }

        public SharedPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Load();
            LoadInviteCode();
            ShareCommand = new DelegateCommand(Shared);
            BackCommand = new DelegateCommand(OnBack);
        }

        /// <summary>
        /// A cached invite code is reused. Otherwise one is fetched and cached only on code "0000";
        /// on failure InviteCode stays unset.
        /// </summary>
        private async void LoadInviteCode()
        {
            if(String.IsNullOrEmpty(AppData.InviteCode))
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

            // Unlike the share info page, a successful load always overwrites both the cached text
            // and the image URL.
            Result result = await service.LoadShareDefaultData(AppData.LoginToken);

            if (result != null)
            {
                if (result.code == "0000")
                {
                    shareInfoData info = JsonConvert.DeserializeObject<shareInfoData>(result.data.ToString());

                    AppData.ShareInfoText = info.text;
                    AppData.ShareInfoImageUrl = info.url;
                }
            }

            // Runs on failure too, so the image falls back to any URL cached earlier.
            ImageUrl = AppData.ShareInfoImageUrl;
        }

        public class shareInfoData
        {
            public string url { get; set; }
            public string text { get; set; }
        }

        /// <summary>
        /// Goes to the main page by name rather than back through history.
        /// </summary>
        private async void OnBack()
        {
            await NavigationService.NavigateAsync("PHPMainPage");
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

                string msg = AppData.ShareInfoText;

                // Fallback link, kept when the link service returns null.
                string url = "https://reurl.cc/NXWMm";

                // If no invite code is cached, String.Replace with a null value removes the
                // placeholder.
                msg = msg.Replace("{invite_code}", AppData.InviteCode);

                Data6Service service = new Data6Service();

                // The link is fetched on every share. A failing code shows the server message and
                // stops without sharing.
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

                msg = msg.Replace("{url}", url);

                ShareMessage message = new ShareMessage()
                {
                    Title = "",
                    Text = msg,
                    Url = url,
                };

                // When the text already contains the link, the separate Url is cleared so the link
                // is not sent twice. "Go {url}" becomes "Go L", so Url is emptied, while text
                // without {url} keeps L in Url. An empty link is found at index 0, so Url is
                // emptied then too.
                if (msg.IndexOf(url) >= 0)
                {
                    message.Url = "";
                }

                await CrossShare.Current.Share(message);
            }
            catch (Exception err)
            {
                // Errors go through ErrorNotice.Notice with a Warning title.
                await ErrorNotice.Notice(DialogService, "Warning", err.Message, NavigationService);
            }
        }
    }
}
