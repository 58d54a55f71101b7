/*
 * Lists gifts that can be redeemed with points, shows an optional banner carousel, and redeems a
 * tapped gift. Load builds the banners from AppData.GiftBanners, then fetches the gift list from
 * Data6Service and rebuilds Gifts. ItemTapped checks stock and the balance in AppData.Point and,
 * for gift type 1 only, asks for confirmation. It then calls ExchangeGiftAsync, stores the
 * returned balance, shows a message and runs Load again. Tapping a banner passes its URL to
 * WebPage as a navigation parameter and through AppData.ViewURL.
 */
using Prism.Navigation;
using Prism.Commands;
using Prism.Services;
using BelveVel.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelveVel.Service;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using FFImageLoading.Forms;
using Acr.UserDialogs;


namespace BelveVel.ViewModels.New.Philippines
{
    public class GiftPageViewModel : ViewModelBase
    {
        private Gift itemListSelected;
        public Gift ItemListSelected
        {
            set => SetProperty(ref itemListSelected, value);
            get => itemListSelected;
        }

        private ObservableCollection<Gift> gifts;
        public ObservableCollection<Gift> Gifts { get => gifts; set => SetProperty(ref gifts, value); }

        private ObservableCollection<ArticleData> articles;
        public ObservableCollection<ArticleData> Articles { get => articles; set => SetProperty(ref articles, value); }

        public DelegateCommand<Gift> ItemTappedCommand { get; set; }
        public DelegateCommand BackCommand { get; }

        /// <summary>
        /// Starts true. Load sets it false when AppData.GiftBanners is null, and nothing in this
        /// class sets it back to true.
        /// </summary>
        public bool isShowBanner = true;
        public bool IsShowBanner { get => isShowBanner; set => SetProperty(ref isShowBanner, value); }

        public GiftPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            ItemTappedCommand = new DelegateCommand<Gift>(ItemTapped);
            BackCommand = new DelegateCommand(Back);
        }

        // 返回首页
        private async void Back()
        {
            await NavigationService.NavigateAsync("PHPMainPage");
        }

        // 礼品兑换
        private async void ItemTapped(Gift gift)
        {
            if (gift != null)
            {
                // A gift with HasProduct 0 does nothing when tapped, and no message is shown.
                if (gift.HasProduct == 0)
                {
                    return;
                }
                // The balance is checked on the device first. With 300 points and a 500-point
                // gift, the alert is shown and no request is sent.
                if (AppData.Point < gift.Point)
                {
                    await DisplayAlertAsync("1", "Redemption with insufficient  points can not be processed");
                    return;
                }
                string str = string.Format("Would you like to use {0} points to redeem & get '{1}'?", gift.Point, gift.Title);
                // ret stays true unless a confirmation is shown, so gifts of any type other than 1
                // are redeemed on the first tap.
                bool ret = true;
                if (gift.GiftType == 1)
                {
                    ret = await DisplayAlertAsync("1", str, "Yes", "No");
                }
                if (ret)
                {
                    try
                    {
                    Data6Service service = new Data6Service();
                    Result result = await service.ExchangeGiftAsync(AppData.LoginToken, gift.id);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // The service returns the new point balance, which replaces
                            // AppData.Point and is used in the messages below.
                            AppData.Point = System.Convert.ToInt32(result.data);
                            // Product types other than 2 and 3 keep this empty text, so the alert
                            // that follows has no body.
                            string messagetext = "";
                            if (gift.ProductType == 2)
                            {
                                messagetext = string.Format("You have finished the product redemption. Total points left: {0} points, please press 'messages' icon to get the pin code of voucher card", AppData.Point);
                                // A non-empty gift message replaces the built-in text, and the new
                                // balance is then not shown.
                                if (!string.IsNullOrEmpty(gift.Message))
                                {
                                    messagetext = gift.Message;
                                }
                            }
                            else if (gift.ProductType == 3)
                            {
                                messagetext = string.Format("You have finished the product redemption. Total points left: {0} points, please press 'Discount' icon to get discount voucher. The expiry date of discount voucher:{1}", AppData.Point, gift.ExpireDate);
                                if (!string.IsNullOrEmpty(gift.Message))
                                {
                                    messagetext = gift.Message;
                                }
                            }
                            await DisplayAlertAsync("1", messagetext);
                            // The reload runs the banner step again and downloads every banner
                            // image once more.
                            await Load();
                        }
                        else
                        {
                            await DisplayAlertAsync("1", result.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("1", "Connect fail");
                    }
                    }
                    catch (System.Exception ex)
                    {
                        await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
                    }
                }
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                // Exceptions from Load on arrival are reported here. The Load call inside
                // ItemTapped is covered by that method's own catch.
                await Load();
            }
            catch (System.Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }

        }

        private async Task Load()
        {
            if (AppData.GiftBanners != null)
            {
                // A single default banner is bound first, so something is shown while the remote
                // images are saved.
                List<ArticleData> tempImages = new List<ArticleData> {
                new ArticleData {
                    BackgroundImage = AppData.DefaultBannerLocationPath,
                    TapCommand = new DelegateCommand<string>(Tap2)
                }
            };
                Articles = new ObservableCollection<ArticleData>(tempImages);
                ImageService imageService = new ImageService();
                List<ArticleData> images = new List<ArticleData>();
                images = new List<ArticleData>();
                foreach (var item in AppData.GiftBanners)
                {
                    ArticleData data = new ArticleData()
                    {
                        ActionUrl = item.ActionUrl,
                        TapCommand = new DelegateCommand<string>(Tap2)
                    };
                    // Each image is awaited in turn. Articles is only replaced once every banner
                    // has been saved.
                    data.BackgroundImage = await imageService.SaveImageByUrl(item.ImageUrl);

                    images.Add(data);
                }
                Articles = new ObservableCollection<ArticleData>(images);
            }
            else
            {
                IsShowBanner = false;
            }

            // 查询礼品列表
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Data6Service service = new Data6Service();
                // The gift request waits until the banner images are done, because Load awaits
                // each step in order.
                Result result = await service.LoadGiftsListAsync(AppData.LoginToken); ;

                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        var gifts = new List<Gift>();
                        {
                            JArray array = result.data as JArray;
                            // Each gift needs id, point, product_type, gift_type and has_product.
                            // A missing one fails the (int) conversion and sends the error to the
                            // caller's catch.
                            foreach (var item in array)
                            {
                                string imageUrl = item["image"]?.ToString();
                                gifts.Add(new Gift
                                {
                                    id = (int)item["id"],
                                    Title = item["title"]?.ToString(),
                                    Content = item["content"]?.ToString(),
                                    Point = (int)item["point"],
                                    ProductType = (int)item["product_type"],
                                    GiftType = (int)item["gift_type"],
                                    HasProduct = (int)item["has_product"],
                                    PointStr = string.Format("điểm thưởng:{0}", (int)item["point"]),
                                    ImageSource = new DataUrlImageSource(imageUrl),
                                    Image = item["image"]?.ToString(),
                                    ExpireDate = item["expire_date"]?.ToString(),
                                    Message = item["message"]?.ToString()
                                });
                            }
                        }
                        // The whole collection is replaced rather than updated in place.
                        Gifts = new ObservableCollection<Gift>(gifts);
                    }
                }
                else
                {
                    // Only a null result is reported. A non-"0000" code leaves Gifts unchanged and
                    // shows no message.
                    await DisplayAlertAsync("Failed", "Connect fail");
                }
            }
        }

        private async void Tap2(string url)
        {
            // The URL goes both into the navigation parameters and into AppData.ViewURL, so a page
            // can read it from either one.
            var navigationParams = new NavigationParameters();
            navigationParams.Add("url", url);
            AppData.ViewURL = url;
            await NavigationService.NavigateAsync("WebPage", navigationParams);
        }




    }
}
