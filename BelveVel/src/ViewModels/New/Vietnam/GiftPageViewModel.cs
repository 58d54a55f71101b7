/*
 * Shows the gifts that can be exchanged for reward points, with an optional banner carousel. Each
 * arrival calls Load, which first shows one default banner, then downloads each banner in
 * AppData.GiftBanners through ImageService and swaps the list in. It then fetches the gifts from
 * Data6Service and maps the JSON into Gift objects. Tapping a gift checks stock and AppData.Point,
 * confirms only for gift type 1, exchanges it, stores the new balance and reloads. Tapping a
 * banner hands its url to the web page both as a navigation parameter and through AppData.ViewURL.
 */
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelveVel.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelveVel.Service;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using FFImageLoading.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class GiftPageViewModel : ViewModelBase
    {
        private Models.Gift itemListSelected = null;
        public Models.Gift ItemListSelected
        {
            get { return this.itemListSelected; }
            set
            {
                this.SetProperty(ref this.itemListSelected, value);
            }
        }


        private ObservableCollection<Models.Gift> gifts = null;
        public ObservableCollection<Models.Gift> Gifts
        {
            get { return this.gifts; }
            set
            {
                this.SetProperty(ref this.gifts, value);
            }
        }
        private ObservableCollection<ArticleData> articles = null;
        public ObservableCollection<ArticleData> Articles
        {
            get { return this.articles; }
            set
            {
                this.SetProperty(ref this.articles, value);
            }
        }

        public DelegateCommand<Models.Gift> ItemTappedCommand { get; set; }

        /// <summary>
        /// Starts true and is switched off by Load only when AppData.GiftBanners is null; nothing
        /// here turns it back on.
        /// </summary>
        public bool isShowBanner = true;
        public bool IsShowBanner
        {
            get { return this.isShowBanner; }
            set
            {
                this.SetProperty(ref this.isShowBanner, value);
            }
        }

        public DelegateCommand BackCommand { get; }

        public GiftPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.ItemTappedCommand = new DelegateCommand<Models.Gift>(ItemTapped);
            this.BackCommand = new DelegateCommand(Back);
        }
        private async void Back()
        {
            await this.NavigationService.NavigateAsync("VNDMainPage");
        }
        /// <summary>
        /// A null gift does nothing, and a gift with HasProduct 0 is ignored without a message. A
        /// balance below gift.Point shows a warning and sends nothing; for example, AppData.Point
        /// 80 against a Point of 100 stops here.
        /// </summary>
        private async void ItemTapped(Models.Gift gift)
        {

            if (gift != null)
            {
                if (gift.HasProduct == 0)
                {
                    return;
                }
                if (AppData.Point < gift.Point)
                {
                    await DisplayAlertAsync("Cảnh báo", string.Format("Điểm thưởng của bạn không đủ để đổi sản phẩm. Mong bạn thông cảm"));
                    return;
                }
                string str = String.Format("Bạn có muốn dùng {0} điểm thưởng để đổi '{1}' không?", gift.Point, gift.Title);

                // ok stays true for every gift type other than 1, so those gifts are exchanged
                // without asking.
                bool ok = true;
                if (gift.GiftType == 1)
                {
                    ok = await DisplayAlertAsync("1", str, "Yes", "No");
                }
                try
                {
                if (ok)
                {
                    Data6Service service = new Data6Service();
                    Result result = await service.ExchangeGiftAsync(AppData.LoginToken, gift.id);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // The server's data becomes the new point balance; a non-numeric value
                            // throws into the catch below, which shows a generic error.
                            AppData.Point = Convert.ToInt32(result.data);
                            string _message = "";
                            // Only product types 2 and 3 set a message; for any other type the
                            // alert below is shown with an empty body.
                            if (gift.ProductType == 2)
                            {
                                _message = $"Bạn đã hoàn tất dùng điểm thưởng để đổi sản phẩm . Tổng số điểm thưởng còn lại là: {AppData.Point} điểm. Vui lòng vào mục 'THÔNG BÁO' để lấy mã số nạp tiền";
                                // A non-empty Message on the gift replaces the built text, which
                                // also hides the remaining balance.
                                if (!string.IsNullOrEmpty(gift.Message))
                                {
                                    _message = gift.Message;
                                }
                            }
                            if (gift.ProductType == 3)
                            {
                                _message = $"Bạn đã hoàn tất dùng điểm thưởng để đổi phiếu giảm phí. Tổng số điểm thưởng còn lại là: {AppData.Point} điểm. Vui lòng vào mục 'MÃ KHUYẾN MÃI' để sử dụng phiếu. Phiếu có hạn dùng đến {gift.ExpireDate}";
                                if (!string.IsNullOrEmpty(gift.Message))
                                {
                                    _message = gift.Message;
                                }
                            }
                            await DisplayAlertAsync("1", _message);
                            // Reloading rebuilds banners and gifts; the balance is already updated
                            // in AppData.Point before this call.
                            await Load();
                        }
                        else
                        {
                            await DisplayAlertAsync("1", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", "Connect Fail");
                    }
                }
                }
                catch (Exception err)
                {
                    // The exception detail is discarded, and only a generic message reaches the
                    // user.
                    _ = err;
                    await ErrorNotice.Notice(this.DialogService, "Error", "System Error", this.NavigationService);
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
            catch (Exception err)
            {
                _ = err;
                await ErrorNotice.Notice(this.DialogService, "Error", "System Error", this.NavigationService);
            }
        }

        /// <summary>
        /// Not guarded itself; OnNavigatedTo and ItemTapped both wrap it in try/catch.
        /// </summary>
        private async Task Load()
        {
            if (AppData.GiftBanners != null)
            {
                List<ArticleData> _articles = new List<ArticleData>();
                // This single default banner is what the carousel shows while the remote images
                // download, and it is then replaced entirely.
                _articles.Add(new ArticleData
                {
                    BackgroundImage = AppData.DefaultBannerLocationPath,
                    TapCommand = new DelegateCommand<string>(Tap2)
                });
                this.Articles = new ObservableCollection<ArticleData>(_articles);
                ImageService imageService = new ImageService();
                List<ArticleData> images = new List<ArticleData>();
                images = new List<ArticleData>();
                foreach (var item in AppData.GiftBanners)
                {
                    ArticleData newitem = new ArticleData
                    {
                        ActionUrl = item.ActionUrl,
                        TapCommand = new DelegateCommand<string>(Tap2),
                    };
                    // Banners download one after another, each awaited before the next, all before
                    // the gift request and outside the loading dialog.
                    newitem.BackgroundImage = await imageService.SaveImageByUrl(item.ImageUrl);
                    images.Add(newitem);
                }
                this.Articles = new ObservableCollection<ArticleData>(images);
            }
            else
            {
                this.IsShowBanner = false;
            }
            using (UserDialogs.Instance.Loading("Loading....", null, null, true))
            {
                Data6Service service = new Data6Service();
                Result result = await service.LoadGiftsListAsync(AppData.LoginToken);
                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        List<Models.Gift> list = new List<Models.Gift>();
                        JArray jArray = result.data as JArray;
                        foreach (JToken item in jArray)
                        {
                            string img = item["image"]?.ToString();
                            list.Add(new Models.Gift
                            {
                                id = (int)item["id"],
                                Title = item["title"]?.ToString(),
                                Content = item["content"]?.ToString(),
                                Point = (int)item["point"],
                                ProductType = (int)item["product_type"],
                                GiftType = (int)item["gift_type"],
                                HasProduct = (int)item["has_product"],
                                PointStr = $"điểm thưởng:{(int)item["point"]}",
                                ImageSource = new DataUrlImageSource(img),
                                Image = item["image"]?.ToString(),
                                ExpireDate = item["expire_date"]?.ToString(),
                                Message = item["message"]?.ToString()
                            });
                        }
                        // A non-"0000" code leaves Gifts unchanged without an alert; only a null
                        // result shows the connection failure notice.
                        this.Gifts = new ObservableCollection<Models.Gift>(list);
                    }
                }
                else
                {
                    await ErrorNotice.Notice(this.DialogService, "Thất bại", "Connect Fail", this.NavigationService);
                }
            }
        }

        /// <summary>
        /// Stores the url both as a navigation parameter and in AppData.ViewURL before opening the
        /// web page.
        /// </summary>
        private async void Tap2(string url)
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("url", url);
            AppData.ViewURL = url;
            await this.NavigationService.NavigateAsync("WebPage", parameters);
        }
    }
}
