/*
 * Lists gifts that can be exchanged for reward points and exchanges the tapped one through
 * Data6Service. Each arrival calls Load. Load first rebuilds the banner carousel from
 * AppData.GiftBanners, fetching every image through ImageService, then loads the gift list with
 * the login token and maps each JSON item into a Gift. ItemTapped checks the balance in
 * AppData.Point, asks for confirmation for gift type 1, exchanges the gift, stores the new balance
 * the server returns and calls Load again. Banner taps go to Tap2, which opens WebPage with the
 * given URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Acr.UserDialogs;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Prism.Commands;
using Prism.Navigation;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class GiftPageViewModel : ViewModelBase
    {


        private Gift itemListSelected;

        public Gift ItemListSelected
        {
            get
            {
                return this.itemListSelected;
            }
            set
            {
                SetProperty(ref itemListSelected, value);
            }
        }
        private ObservableCollection<Gift> gifts;

        public ObservableCollection<Gift> Gifts
        {
            get
            {
                return this.gifts;
            }
            set
            {
                SetProperty(ref gifts, value);

            }
        }

        /// <summary>
        /// Receives the tapped Gift as its command parameter; a null parameter is ignored.
        /// </summary>
        public DelegateCommand<Gift> ItemTappedCommand { get; set; }

        public DelegateCommand BackCommand { get; }

        private ObservableCollection<ArticleData> articles;

        public ObservableCollection<ArticleData> Articles
        {
            get
            {
                return this.articles;
            }
            set
            {
                SetProperty(ref articles, value);
            }
        }

        /// <summary>
        /// Starts true and is set to false only by Load, when AppData.GiftBanners is null.
        /// </summary>
        public bool isShowBanner = true;
        public bool IsShowBanner {
            get { return isShowBanner; }
            set { SetProperty(ref isShowBanner, value); }
        }

        public GiftPageViewModel(INavigationService navigationService, IPageDialogService dialogService) :
            base(navigationService, dialogService)
        {
            ItemTappedCommand = new DelegateCommand<Gift>(ItemTapped);
            BackCommand = new DelegateCommand(Back);
        }

        private async void Back()
        {
            // Moves to IDRMainPage with relative navigation instead of going back.
            await NavigationService.NavigateAsync("IDRMainPage");
        }


        private async void ItemTapped(Gift gift)
        {


            if (gift != null)
            {
                // Gifts with HasProduct 0 are ignored silently, with no alert.
                if (gift.HasProduct == 0)
                {
                    return;
                }

                // Compared with the locally stored balance before any request is sent. For
                // example, 100 points against a 150-point gift stops here with an alert.
                if (AppData.Point < gift.Point)
                {
                    await DisplayAlertAsync("1", "Poin anda tidak cukup");
                    return;
                }


                string s = $"Apa kamu ingin menukar poin {gift.Point} dengan {gift.Title}?";
                // Starts true, so a gift of any type other than 1 is exchanged at once without a
                // confirmation dialog.
                bool confirmed = true;

                if (gift.GiftType == 1)
                {
                    confirmed = await DisplayAlertAsync("1", s, "Yes", "No");
                }


                try
                {
                if (confirmed)
                {
                    Service.Data6Service ds = new Service.Data6Service();
                    var result = await ds.ExchangeGiftAsync(AppData.LoginToken, gift.id);
                    if (result != null)
                    {

                        if (result.code == "0000")
                        {
                            // The reply data is taken as the remaining balance and replaces the
                            // local one. Convert.ToInt32 throws for data it cannot convert, and
                            // that exception lands in the catch below.
                            AppData.Point = Convert.ToInt32(result.data);

                            string message = "";
                            // The success text depends on ProductType: types 2 and 3 each have a
                            // default message, and a non-empty gift.Message replaces either one.
                            // Any other product type leaves the message empty.
                            if (gift.ProductType == 2)
                            {
                                message = $"Anda sudah berhasil tukar poin dengan barang. Total poin yang tersisa adalah {AppData.Point} poin";

                                if (!string.IsNullOrEmpty(gift.Message))
                                {
                                    message = gift.Message;
                                }
                            }
                            else if (gift.ProductType == 3)
                            {
                                message = $"Poin berhasi ditukar. Total poin yang tersisa: {AppData.Point} poin, silakan tekan tombol 'Diskon Potongan' untuk melihat dan menggunakan kupon potongan. Masa berlaku kupon : {gift.ExpireDate}";
                                if (!string.IsNullOrEmpty(gift.Message))
                                {
                                    message = gift.Message;
                                }
                            }
                            await DisplayAlertAsync("1", message);
                            // Reloading fetches the gift list again and rebuilds the banners,
                            // calling SaveImageByUrl again for every banner. Exceptions from Load
                            // are caught below.
                            await Load();
                        }
                        else
                        {
                            await DisplayAlertAsync("1", result.message);
                        }

                    }
                    else
                    {
                        await DisplayAlertAsync("1", "Connect Fail");

                    }
                }
                }
                catch (Exception e)
                {
                    await ErrorNotice.Notice(DialogService, "Error", e.Message, NavigationService);
                }
            }
        }



        public override async void OnNavigatedTo(INavigationParameters parameters)
        {

            base.OnNavigatedTo(parameters);
            try
            {
                await Load();
            }
            catch (Exception e)
            {
                await ErrorNotice.Notice(DialogService, "Error", e.Message, NavigationService);
            }
        }

        private async Task Load()
        {

            // When banners exist, the default banner is shown first, so the carousel has content
            // while the real images are fetched. Articles is then replaced in one step with the
            // full list.
            if (AppData.GiftBanners != null)
            {
                List<ArticleData> images1 = new List<ArticleData>();
                images1.Add(new ArticleData { BackgroundImage = AppData.DefaultBannerLocationPath, TapCommand = new DelegateCommand<string>(Tap2) });
                this.Articles = new ObservableCollection<ArticleData>(images1);


                ImageService imageService = new ImageService();
                List<ArticleData> images = new List<ArticleData>();
                images = new List<ArticleData>();
                foreach (var banner in AppData.GiftBanners)
                {
                    ArticleData ad = new ArticleData
                    {
                        ActionUrl = banner.ActionUrl,
                        TapCommand = new DelegateCommand<string>(Tap2)
                    };
                    // Each fetch is awaited before the next one starts, so the total time grows
                    // with the number of banners.
                    ad.BackgroundImage = await imageService.SaveImageByUrl(banner.ImageUrl);
                    images.Add(ad);
                }
                this.Articles = new ObservableCollection<ArticleData>(images);
            }
            else
            {

                this.IsShowBanner = false;
            }


            // The loading indicator covers only the gift list request, not the banner fetches
            // above.
            using (UserDialogs.Instance.Loading("Loading....", null, null, true))
            {

                Data6Service ds = new Data6Service();
                var result = await ds.LoadGiftsListAsync(AppData.LoginToken);
                if (result != null)
                {

                    if (result.code == "0000")
                    {


                        List<Gift> books = new List<Gift>();

                        // The as cast yields null when result.data is not a JSON array, and the
                        // loop then throws; the caller's catch reports that exception.
                        foreach (var item in result.data as Newtonsoft.Json.Linq.JArray)
                        {
                            // The numeric fields use explicit int casts and throw when a value is
                            // absent or not numeric. The string fields use ?. and become null when
                            // missing. For example, a point value of 50 gives PointStr "Poin:50".
                            var image = item["image"]?.ToString();
                            books.Add(new Gift
                            {
                                id = (int)item["id"],
                                Title = item["title"]?.ToString(),
                                Content = item["content"]?.ToString(),
                                Point = (int)item["point"],
                                PointStr = $"Poin:{(int)item["point"]}",

                                GiftType = (int)item["gift_type"],

                                HasProduct = (int)item["has_product"],
                                ProductType = (int)item["product_type"],
                                ImageSource = new DataUrlImageSource(image),
                                Image = item["image"]?.ToString(),

                                ExpireDate = item["expire_date"]?.ToString(),
                                Message = item["message"]?.ToString()
                            });
                        }

                        // Gifts is replaced only on code "0000"; any other code leaves the
                        // previous list and shows nothing.
                        this.Gifts = new ObservableCollection<Gift>(books);



                    }

                }
                else
                {
                    // Only a null response shows this alert; Gifts keeps its previous contents.
                    await DisplayAlertAsync("Gagal", "Connect Fail");
                }
            }
        }
        /// <summary>
        /// Stores the URL both as the "url" navigation parameter and in AppData.ViewURL before
        /// opening WebPage.
        /// </summary>
        async void Tap2(string url)
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("url", url);
            AppData.ViewURL = url;
            await NavigationService.NavigateAsync("WebPage", param);
        }
    }
}
