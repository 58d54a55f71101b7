/*
 * Runs the Philippines home screen: it builds a banner carousel and two sets of navigation tiles
 * from AppData, keeps tile badges up to date from the menu-icon service, and routes tile taps to
 * pages. The constructor clears the member payment choices in AppData and starts LoadData, which
 * is async void and so runs without being awaited. LoadData puts icons of Type 0 or 1 in the top
 * menu and Type 2 icons in the update view, and keeps both lists so that Tap can swap MenuItems
 * between them, with pages recording which set is shown. A 15-second timer refreshes badges while
 * pages is 1, and while AppData.RunMainTask is 1 it counts ticks and leaves for PHPExchangePage on
 * the hundredth. A 10-second timer steps ScrollProgress through the banners.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System.Net.Http;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Syncfusion.XForms.Chat;
using System.Drawing;
using BelveVel.Service;
using BelveVel.Models;

namespace BelveVel.ViewModels.New.Philippines
{
    /// <summary>
    /// Several routes use a relative page name on iOS major version 12 and a "/"-prefixed absolute
    /// name on other iOS versions. Android uses relative or absolute depending on the route.
    /// </summary>
    public class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound value with a fixed initial value. Nothing in this class assigns it afterwards.
        /// </summary>
        private string banner = "qpay";
        public string Banner
        {
            get
            {
                return banner;
            }
            set
            {
                SetProperty(ref banner, value);
            }
        }
        private ObservableCollection<BannerData> _Banners;
        public ObservableCollection<BannerData> Banners
        {
            get
            {
                return _Banners;
            }
            set
            {
                SetProperty(ref _Banners, value);
            }
        }

        /// <summary>
        /// Carousel position driven by the 10-second timer in LoadData. With 3 banners it goes 0,
        /// 1, 2, 0, 1, …, because the timer wraps to 0 once it reaches images_count - 1.
        /// </summary>
        private int _ScrollProgress;
        public int ScrollProgress
        {
            get
            {
                return _ScrollProgress;
            }
            set
            {
                SetProperty(ref _ScrollProgress, value);
            }
        }

        /// <summary>
        /// Top-menu tiles built by LoadData. Tap puts this same instance back into MenuItems on
        /// "BackPage".
        /// </summary>
        private ObservableCollection<NavigationItemData> menuItemsTemp;
        /// <summary>
        /// Type 2 tiles. Tap shows this instance in MenuItems on "showUpdateView".
        /// </summary>
        private ObservableCollection<NavigationItemData> viewItemsTemp;
        /// <summary>
        /// The set currently displayed. It is swapped by reference between menuItemsTemp and
        /// viewItemsTemp, not copied, so badge changes land on the tile objects of whichever list
        /// is showing.
        /// </summary>
        private ObservableCollection<NavigationItemData> _MenuItems;
        public ObservableCollection<NavigationItemData> MenuItems
        {
            get
            {
                return _MenuItems;
            }
            set
            {
                SetProperty(ref _MenuItems, value);
            }
        }
        /// <summary>
        /// Starts as a single default banner and is replaced as a whole once every image in
        /// AppData.Banners has been fetched.
        /// </summary>
        private ObservableCollection<ArticleData> _Articles;
        public ObservableCollection<ArticleData> Articles
        {
            get
            {
                return _Articles;
            }
            set
            {
                SetProperty(ref _Articles, value);
            }
        }
        private ObservableCollection<NavigationItemData> _ViewItems;
        public ObservableCollection<NavigationItemData> ViewItems
        {
            get
            {
                return _ViewItems;
            }
            set
            {
                SetProperty(ref _ViewItems, value);
            }
        }
        /// <summary>
        /// 1 while the top menu is in MenuItems and 2 while the update-view tiles are. The
        /// 15-second timer fetches badges only at 1.
        /// </summary>
        private int pages = 1;
        /// <summary>
        /// Banner count captured when the rotation timer starts. The timer reads it on every tick
        /// to know where to wrap.
        /// </summary>
        public int images_count { get; set; }
        public DelegateCommand TapCommand { get; set; }
        /// <summary>
        /// Bound to ViewClose, which only hides the popup.
        /// </summary>
        public DelegateCommand ViewCloseCommand { get; set; }

        /// <summary>
        /// Set true by the "showUpdateView" tap. Cleared by any other Tap call, by UpdateTap and by
        /// ViewClose.
        /// </summary>
        private bool _PopupUpdateView;
        public bool PopupUpdateView
        {
            get
            {
                return _PopupUpdateView;
            }
            set
            {
                SetProperty(ref _PopupUpdateView, value);
            }
        }
        /// <summary>
        /// Counts 15-second ticks while RunMainTask is 1. The value 100 is reached after 100 × 15 =
        /// 1500 seconds, that is 25 minutes, at which point the timer navigates away and stops.
        /// </summary>
        int run_count = 0;
        /// <summary>
        /// Clears the four member payment fields so the home screen starts without an earlier
        /// discount or payment choice.
        /// </summary>
        public MainPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            AppData.MemberDiscountID = null;
            AppData.MemberDiscountPrice = null;
            AppData.MemberPaymentGroup = null;
            AppData.MemberPaymentType = null;
            ViewCloseCommand = new DelegateCommand(ViewClose);
            // LoadData is not awaited: the constructor goes on to the screenshot call as soon as
            // LoadData reaches its first await.
            LoadData();

            // Resolves the platform ISystemService from the Xamarin DependencyService and calls
            // its UnlockScreenshot.
            var service = DependencyService.Get<ISystemService>();
            service.UnlockScreenshot();
        }

        /// <summary>
        /// Banner tap handler. It hands the URL to WebPage both as the "url" navigation parameter
        /// and through AppData.ViewURL.
        /// </summary>
        async void Tap2(string url)
        {
            var test = new NavigationParameters();
            test.Add("url", url);
            AppData.ViewURL = url;
            await NavigationService.NavigateAsync("WebPage", test);
        }

        /// <summary>
        /// Parameterless overload that opens a fixed address in WebPage the same way Tap2 does. The
        /// tile commands bind the string overload, Tap(string), instead.
        /// </summary>
        async void Tap()
        {
            var test = new NavigationParameters();
            string url = "https://api.garbevia.example/redirect/banner1?country_id=3";
            test.Add("url", url);
            AppData.ViewURL = url;
            await NavigationService.NavigateAsync("WebPage", test);
        }

        /// <summary>
        /// Builds the banners and both menus, starts the badge refresh and banner rotation timers,
        /// then warns members whose status is not 2. Any failure here leaves whatever was already
        /// assigned and shows a system error message.
        /// </summary>
        async void LoadData()
        {
            // The loading dialog stays up for the whole try block, including the catch alert. The
            // member status check further down runs only after the dialog is closed.
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                try
                {
                    Data3Service dataService3 = new Data3Service();
                    // First badge fetch, before the menus are built. The same fetch is repeated by
                    // the 15-second timer.
                    var result_icon = await dataService3.LoadMeunIconListAsync(AppData.LoginToken);

                    if (result_icon != null && result_icon.code == "0000")
                    {
                        // The data is read as a JArray. Any other shape gives a null list, and the
                        // badge update is skipped.
                        var list = (result_icon.data as Newtonsoft.Json.Linq.JArray)?.ToObject<List<MenuIcon>>();

                        if (list != null)
                        {
                            // Badge raises a property change bound to the UI, so the update is
                            // posted to the main thread.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                foreach (var item in MenuItems)
                                {
                                    // Tiles are matched to icons by id, and tiles with no match
                                    // keep their current Badge. On iOS the app icon badge is set
                                    // once per matched tile, so the last match wins: with tiles A
                                    // (3) then B (5), the icon shows 5.
                                    var c = list.FirstOrDefault(c => c.id == item.id);

                                    if (c != null)
                                    {
                                        item.Badge = c.Badge.GetValueOrDefault();

                                        if (Device.RuntimePlatform == "iOS")
                                        {
                                            Plugin.Badge.CrossBadge.Current.SetBadge(c.Badge.GetValueOrDefault());
                                        }
                                    }
                                }
                            });
                        }
                    }

                    // The return value decides whether the timer repeats, and it depends only on
                    // RunMainTask and run_count. When RunMainTask is not 1, the timer stops after
                    // its first tick and the badge refresh stops with it.
                    Device.StartTimer(TimeSpan.FromSeconds(15), () =>
                    {
                        // Badges are refreshed only while the top menu is showing. Page 2 tiles
                        // are not updated.
                        if (pages == 1)
                        {
                            // The fetch runs on a pool thread. The callback runs after LoadData
                            // has returned, so LoadData's catch does not cover it.
                            Task.Run(async () =>
                            {
                                Data3Service dataService3 = new Data3Service();
                                var result_icon = await dataService3.LoadMeunIconListAsync(AppData.LoginToken);

                                if (result_icon != null && result_icon.code == "0000")
                                {
                                    var list = (result_icon.data as Newtonsoft.Json.Linq.JArray)?.ToObject<List<MenuIcon>>();

                                    if (list != null)
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            foreach (var item in MenuItems)
                                            {
                                                var c = list.FirstOrDefault(c => c.id == item.id);

                                                if (c != null)
                                                {
                                                    item.Badge = c.Badge.GetValueOrDefault();

                                                    if (Device.RuntimePlatform == "iOS")
                                                    {
                                                        Plugin.Badge.CrossBadge.Current.SetBadge(c.Badge.GetValueOrDefault());
                                                    }
                                                }
                                            }
                                        });
                                    }
                                }

                                
                            });
                        }

                        if (AppData.RunMainTask == 1)
                        {
                            run_count += 1;

                            // 100 ticks of 15 seconds is 25 minutes of staying in this view with
                            // RunMainTask at 1.
                            if (run_count == 100)
                            {
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    if (DeviceInfo.Version.Major == 12)
                                    {
                                        // On iOS 12 the exchange page is pushed relative. On other
                                        // versions, and on Android, an absolute "/PHPExchangePage"
                                        // replaces the navigation stack.
                                        NavigationService.NavigateAsync("PHPExchangePage");
                                    }
                                    else
                                    {
                                        NavigationService.NavigateAsync("/PHPExchangePage");
                                    }
                                }
                                else
                                {
                                    NavigationService.NavigateAsync("/PHPExchangePage");
                                }

                                // Returning false ends the timer, so the navigation happens only
                                // once.
                                return false;
                            }

                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });

                    // The member payment fields are cleared again here, and Currency is fixed to
                    // "PHP" for the pages reached from this screen.
                    AppData.MemberDiscountID = null;
                    AppData.MemberDiscountPrice = null;
                    AppData.MemberPaymentType = null;
                    AppData.MemberPaymentGroup = null;
                    AppData.Currency = "PHP";

                    // The default banner shows until the remote banners are loaded. It stays if
                    // AppData.Banners is null or any image fetch fails.
                    var images = new List<ArticleData>();
                    images.Add(new ArticleData()
                    {
                        BackgroundImage = AppData.DefaultBannerLocationPath,
                        TapCommand = new DelegateCommand<string>(Tap2)
                    });
                    Articles = new ObservableCollection<ArticleData>(images);

                    var list1 = new List<NavigationItemData>();
                    var list2 = new List<NavigationItemData>();

                    // Each icon name is looked up as a static field of GrialIconsFont by
                    // reflection. A name with no such field gives a null Icon rather than an
                    // error.
                    Type type = typeof(GrialIconsFont);

                    ///////////////// top menu icon
                    if (AppData.MenuIcons != null)
                    {
                        // Icons of Type 0 or 1, ordered by Sort, form the top menu.
                        var menuIcons = (from c in AppData.MenuIcons.Where(c => c.Type == 1 || c.Type == 0) orderby c.Sort select c).ToList();
                        if (menuIcons.Count > 0)
                        {
                            foreach (var icon in menuIcons)
                            {
                                // Both branches build the same tile. When IsAdmin is nonzero,
                                // icons whose Page contains "MessagesPage" or "GiftPage" (a
                                // substring match) are left out.
                                if (AppData.IsAdmin != 0)
                                {
                                    // A null Page throws here and sends LoadData to its catch
                                    // alert.
                                    if (icon.Page.Contains("MessagesPage") || icon.Page.Contains("GiftPage"))
                                        continue;
                                    list1.Add(new NavigationItemData()
                                    {
                                        id = icon.id,
                                        Name = icon.Name,
                                        BackgroundColor = icon.BackgroundColor,
                                        Badge = icon.Badge.GetValueOrDefault(),
                                        Description = icon.Description,
                                        Icon = type.GetField(icon.Icon)?.GetValue(null)?.ToString(),
                                        ItemCount = icon.ItemCount.GetValueOrDefault(),
                                        Page = icon.Page,
                                        Image = icon.Image,
                                        TapCommand = new DelegateCommand<string>(Tap)
                                    });
                                }
                                else
                                {
                                    list1.Add(new NavigationItemData()
                                    {
                                        id = icon.id,
                                        Name = icon.Name,
                                        BackgroundColor = icon.BackgroundColor,
                                        Badge = icon.Badge.GetValueOrDefault(),
                                        Description = icon.Description,
                                        Icon = type.GetField(icon.Icon)?.GetValue(null)?.ToString(),
                                        ItemCount = icon.ItemCount.GetValueOrDefault(),
                                        Page = icon.Page,
                                        Image = icon.Image,
                                        TapCommand = new DelegateCommand<string>(Tap)
                                    });
                                }
                            }
                        }
                    }
                    ////////////////

                    ///////////////// updateview menu icon
                    if (AppData.MenuIcons != null)
                    {
                        // Type 2 icons, ordered by Sort, form the update view shown through
                        // "showUpdateView".
                        var viewIcons = (from c in AppData.MenuIcons.Where(c => c.Type == 2) orderby c.Sort select c).ToList();
                        if (viewIcons.Count > 0)
                        {
                            foreach (var icon in viewIcons)
                            {
                                

                                var item = new NavigationItemData()
                                {
                                    id = icon.id,
                                    Name = icon.Name,
                                    BackgroundColor = icon.BackgroundColor,
                                    Badge = icon.Badge.GetValueOrDefault(),
                                    Description = icon.Description,
                                    Icon = type.GetField(icon.Icon)?.GetValue(null)?.ToString(),
                                    ItemCount = icon.ItemCount.GetValueOrDefault(),
                                    Page = icon.Page,
                                    Image = icon.Image
                                };

                                // Any Page containing "RecipientPage" is routed through UpdateTap,
                                // which sets AppData.From for the recipient flow. All other tiles
                                // use Tap.
                                if (icon.Page.Contains("RecipientPage"))
                                {
                                    item.TapCommand = new DelegateCommand<string>(UpdateTap);
                                }
                                else
                                {
                                    item.TapCommand = new DelegateCommand<string>(Tap);
                                }

                                list2.Add(item);
                            }
                        }
                    }
                    ////////////////

                    menuItemsTemp = new ObservableCollection<NavigationItemData> (list1);
                    // Both lists are kept so that Tap can swap MenuItems between them later
                    // without rebuilding the tiles.
                    viewItemsTemp = new ObservableCollection<NavigationItemData>(list2);
                    MenuItems = menuItemsTemp;
                    ViewItems = viewItemsTemp;

                    
                    // ClickTo is reset before navigating, so the jump to PHPMessagesPage happens
                    // only once per request.
                    if (AppData.ClickTo == 1) // message
                    {
                        AppData.ClickTo = 0;
                        await NavigationService.NavigateAsync("PHPMessagesPage");
                    }

                    // Images are saved one at a time through ImageService, and each ArticleData
                    // takes the returned path as its BackgroundImage.
                    if (AppData.Banners != null)
                    {
                        ImageService imageService = new ImageService();

                        images = new List<ArticleData>();

                        foreach (var item in AppData.Banners)
                        {
                            var data = new ArticleData()
                            {
                                ActionUrl = item.ActionUrl,
                                TapCommand = new DelegateCommand<string>(Tap2)
                            };

                            // Each banner image is fetched one after another before the carousel
                            // is replaced. A failure on any image drops to the catch, and the
                            // default banner stays.
                            var bg = await imageService.SaveImageByUrl(item.ImageUrl);
                            data.BackgroundImage = bg;

                            images.Add(data);
                        }

                        // The carousel is replaced only after every banner image has been fetched.
                        Articles = new ObservableCollection<ArticleData>(images);
                    }
                    // images holds either the single default banner or the remote list. Rotation
                    // starts only for two or more banners, so a null AppData.Banners or an empty
                    // list never starts the timer.
                    if (images.Count > 1)
                    {
                        images_count = images.Count;

                        // This timer always returns true, so it keeps stepping ScrollProgress for
                        // as long as the app runs.
                        Device.StartTimer(TimeSpan.FromSeconds(10), () =>
                       {
                           if (ScrollProgress < images_count - 1)
                           {
                               ScrollProgress += 1;
                           }
                           else
                           {
                               ScrollProgress = 0;
                           }

                           return true;
                       });
                    }

                }
                catch
                {
                    await DisplayAlertAsync("1", "System Error");
                }
            }

            // This runs after the try/catch, so the member status alert appears even when loading
            // failed.
            if (AppData.MemberStatus != 2)
            {
                await DisplayAlertAsync("1", "257");
            }
        }

        /// <summary>
        /// Dispatches on the tile's Page string. "PHPFansPage", "PHPCustomerPage", "Logout",
        /// "showUpdateView" and "BackPage" have their own handling, and any other value is used as
        /// the page name.
        /// </summary>
        async void Tap(string page)
        {
            PopupUpdateView = false;
            // Every tile tap through this method resets From to an empty string. UpdateTap instead
            // sets or keeps it.
            AppData.From = "";

            // "PHPFansPage" opens CustomerPage rather than a page of that name.
            if(page == "PHPFansPage")
            {
                if (Device.RuntimePlatform == "iOS")
                {

                    if (DeviceInfo.Version.Major == 12)
                    {
                        await NavigationService.NavigateAsync("CustomerPage");
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("/CustomerPage");
                    }
                }
                else
                {
                    await NavigationService.NavigateAsync("CustomerPage");
                }
            }
            else if (page == "PHPCustomerPage")
            {
                await NavigationService.NavigateAsync("CustomerChatPage");
            }
            else if (page == "Logout")
            {
                // Logout goes ahead only when the confirmation dialog returns true.
                if (await DisplayAlertAsync("1", "127", "128", "129"))
                {
                    using (UserDialogs.Instance.Loading("Logout...."))
                    {
                        Data6Service dataService = new Data6Service();
                        Result result = await dataService.LogoutAsync();

                        if (result != null)
                        {

                            if (result.code == "0000")
                            {
                                AppData.Order = null;
                                // The login token is replaced with the data returned by logout.
                                // When that data is null, the token becomes null.
                                AppData.LoginToken = result.data?.ToString();
                                AppData.LoginStatus = 0;

                                if (Device.RuntimePlatform == "iOS")
                                {
                                    if (DeviceInfo.Version.Major == 12)
                                    {
                                        await NavigationService.NavigateAsync("PHPExchangePage");
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("/PHPExchangePage");
                                    }
                                }
                                else
                                {
                                    await NavigationService.NavigateAsync("/PHPExchangePage");
                                }
                            }
                            else
                            {
                                await DisplayAlertAsync("1", result.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("1", "System Error");
                        }
                    }
                }
            }
            else if (page == "showUpdateView")
            {
                // Shows the popup and puts the update-view tiles into MenuItems. pages = 2 pauses
                // the badge refresh.
                PopupUpdateView = true;
                MenuItems = viewItemsTemp;
                pages = 2;
            }
            else if (page == "BackPage")
            {
                // Restores the top-menu tiles and resumes the badge refresh.
                MenuItems = menuItemsTemp;
                pages = 1;
            }
            else
            {
                if (page == "PHPPaymentTypePage")
                {
                    // A fresh payment type choice starts with no previous selection.
                    AppData.MemberPaymentType = null;
                }

                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        if (DeviceInfo.Version.Major == 12)
                        {
                            await NavigationService.NavigateAsync(page);
                        }
                        else
                        {
                            // For example, "PHPPaymentTypePage" becomes "/PHPPaymentTypePage", an
                            // absolute route.
                            page = "/" + page;
                            await NavigationService.NavigateAsync(page);
                        }
                    }
                    else
                    {
                        await NavigationService.NavigateAsync(page);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike Tap, this leaves AppData.From unchanged, except for
        /// "PHPPaymentTypeForRecipientPage", which marks the recipient update as coming from the
        /// main page.
        /// </summary>
        async void UpdateTap(string page)
        {
            PopupUpdateView = false;

            if (page == "PHPPaymentTypeForRecipientPage")
            {
                AppData.From = "UpdateRecipientFromMain";
            }

            using (UserDialogs.Instance.Loading("Loading...."))
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    if (DeviceInfo.Version.Major == 12)
                    {
                        await NavigationService.NavigateAsync(page);
                    }
                    else
                    {
                        // Same rule as Tap: absolute route on iOS versions other than 12, relative
                        // on iOS 12 and Android.
                        page = "/" + page;
                        await NavigationService.NavigateAsync(page);
                    }
                }
                else
                {
                    await NavigationService.NavigateAsync(page);
                }
            }
        }

        /// <summary>
        /// Only hides the popup. MenuItems and pages stay as they are until a "BackPage" tap.
        /// </summary>
        async void ViewClose()
        {
            PopupUpdateView = false;
        }

        public class BannerData
        {
            public string Id { get; set; }
            public string BackgroundImage { get; set; }
            public string Title { get; set; }
            public string When { get; set; }
        }


        /// <summary>
        /// Badge raises change notifications, so updates from the refresh loop repaint the tile.
        /// The other properties are plain and are set once when LoadData builds the tile.
        /// </summary>
        public class NavigationItemData : Prism.Mvvm.BindableBase
        {
            public int id { get; set; }
            public string Name { get; set; }
            public string BackgroundColor { get; set; }
            public string BackgroundImage { get; set; }
            public string Icon { get; set; }
            public string Description { get; set; }
            int badge; public int Badge { get => badge; set => SetProperty(ref badge, value); }
            public int ItemCount { get; set; }
            public string ItemLine { get; set; }
            public string Page { get; set; }
            public string Image { get; set; }
            /// <summary>
            /// IsImage and IsIcon are exact opposites: a tile shows Image when it is non-empty, and
            /// otherwise its font Icon.
            /// </summary>
            public bool IsImage
            {
                get
                {
                    return !string.IsNullOrEmpty(Image);
                }
            }
            public bool IsIcon
            {
                get
                {
                    return string.IsNullOrEmpty(Image);
                }
            }
            public DelegateCommand<string> TapCommand { get; set; }
        }
    }
}
