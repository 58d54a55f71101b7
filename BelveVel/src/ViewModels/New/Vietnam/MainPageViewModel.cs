using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Plugin.Badge;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace BelveVel.ViewModels.New.Vietnam
{
    /// <summary>
    /// View model for the home screen. It builds the main menu and the secondary update menu from
    /// AppData.MenuIcons, refreshes unread badges every 15 seconds and rotates the banner carousel
    /// every 10 seconds.
    /// </summary>
    public class MainPageViewModel : ViewModelBase
    {
        private string banner;
        private ObservableCollection<BannerData> banners;
        private int scrollProgress;
        private ObservableCollection<NavigationItemData> menuItemsTemp;
        private ObservableCollection<NavigationItemData> viewItemsTemp;
        private ObservableCollection<NavigationItemData> menuItems;
        private ObservableCollection<ArticleData> articles;
        private ObservableCollection<NavigationItemData> viewItems;
        private bool popupUpdateView;
        /// <summary>
        /// Counts 15-second timer ticks while AppData.RunMainTask is 1. On the 100th tick, about 25
        /// minutes after loading, the app navigates to VNDExchangePage.
        /// </summary>
        private int run_count = 0;

        public string Banner
        {
            get { return banner; }
            set { SetProperty(ref banner, value); }
        }

        public ObservableCollection<BannerData> Banners
        {
            get { return banners; }
            set { SetProperty(ref banners, value); }
        }

        public int ScrollProgress
        {
            get { return scrollProgress; }
            set { SetProperty(ref scrollProgress, value); }
        }

        public ObservableCollection<NavigationItemData> MenuItems
        {
            get { return menuItems; }
            set { SetProperty(ref menuItems, value); }
        }

        public ObservableCollection<ArticleData> Articles
        {
            get { return articles; }
            set { SetProperty(ref articles, value); }
        }

        public ObservableCollection<NavigationItemData> ViewItems
        {
            get { return viewItems; }
            set { SetProperty(ref viewItems, value); }
        }

        public int images_count
        {
            get;
            set;
        }
        public DelegateCommand TapCommand { get; set; }
        public DelegateCommand ViewCloseCommand { get; set; }
        /// <summary>
        /// Which menu is on screen: 1 is the main menu and 2 is the update menu. Badge polling only
        /// runs while this is 1.
        /// </summary>
        private int pages = 1;
        /// <summary>
        /// The member discount is cleared before loading, so a discount left over from an earlier
        /// order does not carry into this session.
        /// </summary>
        public MainPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            AppData.MemberDiscountID = null;
            AppData.MemberDiscountPrice = null;
            ViewCloseCommand = new DelegateCommand(ViewClose);
            LoadData();
            DependencyService.Get<ISystemService>().UnlockScreenshot();
        }
        /// <summary>
        /// Opens a banner link in WebPage. The URL goes both as a navigation parameter and in
        /// AppData.ViewURL, so the page can read it either way.
        /// </summary>
        private async void Tap2(string url)
        {
            var navigationPageParameters = new NavigationParameters();
            navigationPageParameters.Add("url", url);
            AppData.ViewURL = url;
            await NavigationService.NavigateAsync("WebPage", navigationPageParameters);
        }

        public bool PopupUpdateView
        {
            get { return popupUpdateView; }
            set { SetProperty(ref popupUpdateView, value); }
        }

        /// <summary>
        /// Async void, so any exception that escapes the try block is not observed by the caller.
        /// The loading dialog is disposed before the member-status alert is shown.
        /// </summary>
        private async void LoadData()
        {
            using (var dialog = UserDialogs.Instance.Loading("Loading...."))
            {
                try
                {
                    Data3Service svc = new Data3Service();
                    var res = await svc.LoadMeunIconListAsync(AppData.LoginToken);
                    if (res != null)
                    {
                        if (res.code == "0000")
                        {
                            var list = (res.data as Newtonsoft.Json.Linq.JArray)?.ToObject<List<MenuIcon>>();
                            if (list != null)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // This enumerates menuItems, which is only assigned later in
                                    // this method. If the first badge response arrives before that
                                    // assignment, the loop sees null and throws.
                                    foreach (var item in menuItems)
                                    {
                                        var listitem = list.FirstOrDefault(c => c.id == item.id);
                                        if (listitem != null)
                                        {
                                            item.Badge = listitem.Badge ?? 0;
                                            if (Device.RuntimePlatform == Device.iOS)
                                            {
                                                // The app icon badge is set once per matched item,
                                                // so the last matched item's count wins. The counts
                                                // are not summed.
                                                CrossBadge.Current.SetBadge(listitem.Badge ?? 0);
                                            }
                                        }
                                    }
                                });
                            }
                        }
                    }
                    // The timer repeats while the callback returns true. It keeps running only
                    // while AppData.RunMainTask is 1, and stops after the 100th tick or as soon as
                    // that flag is anything else.
                    Device.StartTimer(TimeSpan.FromSeconds(15), () =>
                    {
                        if (pages == 1)
                        {
                            // The fetch runs on a worker thread so the timer callback returns at
                            // once. The badge updates are sent back to the UI thread.
                            Task.Run(async () =>
                            {
                                Data3Service svc = new Data3Service();
                                var res = await svc.LoadMeunIconListAsync(AppData.LoginToken);
                                if (res != null)
                                {
                                    if (res.code == "0000")
                                    {
                                        var list = (res.data as Newtonsoft.Json.Linq.JArray)?.ToObject<List<MenuIcon>>();
                                        if (list != null)
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                foreach (var item in menuItems)
                                                {
                                                    var listitem = list.FirstOrDefault(c => c.id == item.id);
                                                    if (listitem != null)
                                                    {
                                                        item.Badge = listitem.Badge ?? 0;
                                                        if (Device.RuntimePlatform == Device.iOS)
                                                        {
                                                            CrossBadge.Current.SetBadge(listitem.Badge ?? 0);
                                                        }
                                                    }
                                                }
                                            });
                                        }
                                    }
                                }
                            });
                        }

                        if(AppData.RunMainTask == 1)
                        {
                            run_count += 1;
                            if(run_count == 100)
                            {
                                // On iOS 12 the navigation is relative. Everywhere else it is
                                // absolute ("/..."), which replaces the navigation stack. The same
                                // split appears in Tap and UpdateTap.
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    if (DeviceInfo.Version.Major == 12)
                                    {
                                        NavigationService.NavigateAsync("VNDExchangePage");
                                    }
                                    else
                                    {
                                        NavigationService.NavigateAsync("/VNDExchangePage");
                                    }
                                }
                                else
                                {
                                    NavigationService.NavigateAsync("/VNDExchangePage");
                                }
                                // Returning false stops this timer, so the redirect happens only
                                // once.
                                return false;
                            }
                            return true;
                        }
                        return false;
                    });
                    AppData.MemberDiscountID = null;
                    AppData.MemberDiscountPrice = null;
                    AppData.MemberPaymentType = null;
                    // A single placeholder banner is shown first, so the carousel is not empty
                    // while the remote banner images download.
                    var images = new List<ArticleData>
                    {
                        new ArticleData{ BackgroundImage =AppData.DefaultBannerLocationPath, TapCommand=new DelegateCommand<string>(Tap2)},
                    };
                    Articles = new ObservableCollection<ArticleData>(images);
                    var Items = new List<NavigationItemData>();
                    var views = new List<NavigationItemData>();
                    var Icons = typeof(GrialIconsFont);
                    if (AppData.MenuIcons != null)
                    {
                        // Type 0 and 1 entries go into the main menu and type 2 entries into the
                        // update menu, each ordered by Sort.
                        var TempItem = AppData.MenuIcons.Where(c => (c.Type == 1 || c.Type == 0)).OrderBy(c => c.Sort).ToList();
                        if (TempItem.Count > 0)
                        {
                            foreach (var item in TempItem)
                            {
                                // When IsAdmin is nonzero, menu entries whose page contains
                                // MessagesPage or GiftPage are left out.
                                if (AppData.IsAdmin != 0 && (item.Page.Contains("MessagesPage") || item.Page.Contains("GiftPage")))
                                {
                                }
                                else
                                {
                                    Items.Add(new NavigationItemData
                                    {
                                        id = item.id,
                                        Name = item.Name,
                                        BackgroundColor = item.BackgroundColor,
                                        Badge = item.Badge ?? 0,
                                        Description = item.Description,
                                        Icon = Icons.GetField(item.Icon)?.GetValue(null)?.ToString(),
                                        ItemCount = item.ItemCount ?? 0,
                                        Page = item.Page,
                                        Image = item.Image,
                                        TapCommand = new DelegateCommand<string>(Tap)
                                    });
                                }
                            }
                        }
                    }

                    if (AppData.MenuIcons != null)
                    {
                        var TempItem1 = AppData.MenuIcons.Where(c => (c.Type == 2)).OrderBy(c => c.Sort).ToList();
                        if (TempItem1.Count > 0)
                        {
                            foreach (var item in TempItem1)
                            {
                                var item1 = new NavigationItemData
                                {
                                    id = item.id,
                                    Name = item.Name,
                                    BackgroundColor = item.BackgroundColor,
                                    Badge = item.Badge ?? 0,
                                    Description = item.Description,
                                    Icon = Icons.GetField(item.Icon)?.GetValue(null)?.ToString(),
                                    ItemCount = item.ItemCount ?? 0,
                                    Page = item.Page,
                                    Image = item.Image,
                                };
                                // Entries that open a RecipientPage use UpdateTap, which sets
                                // AppData.From and wraps the navigation in a loading dialog.
                                if (item.Page.Contains("RecipientPage"))
                                {
                                    item1.TapCommand = new DelegateCommand<string>(UpdateTap);
                                }
                                else
                                {
                                    item1.TapCommand = new DelegateCommand<string>(Tap);
                                }
                                views.Add(item1);
                            }
                        }
                    }
                    // The two full lists are kept in these fields so that Tap can swap MenuItems
                    // between them with showUpdateView and BackPage.
                    menuItemsTemp = new ObservableCollection<NavigationItemData>(Items);
                    viewItemsTemp = new ObservableCollection<NavigationItemData>(views);
                    MenuItems = menuItemsTemp;
                    ViewItems = viewItemsTemp;

                    if (AppData.ClickTo == 1)
                    {
                        // ClickTo is reset before navigating, so the messages page opens only once
                        // for this request.
                        AppData.ClickTo = 0;
                        await NavigationService.NavigateAsync("VNDMessagesPage");
                    }
                    if (AppData.Banners != null)
                    {
                        ImageService imageService = new ImageService();
                        images = new List<ArticleData>();
                        foreach (var img in AppData.Banners)
                        {
                            var item = new ArticleData
                            {
                                ActionUrl = img.ActionUrl,
                                TapCommand = new DelegateCommand<string>(Tap2),
                                BackgroundImage = await imageService.SaveImageByUrl(img.ImageUrl)
                            };
                            images.Add(item);
                        }
                        Articles = new ObservableCollection<ArticleData>(images);
                    }
                    // The carousel timer starts only with two or more banners. With 3 banners,
                    // ScrollProgress goes 0, 1, 2, 0 and so on, every 10 seconds, and this timer
                    // never stops.
                    if (images.Count > 1)
                    {
                        images_count = images.Count;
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
                catch (Exception ex)
                {
                    await DisplayAlertAsync("1", "System Error");
                }
            }
            // Runs after the loading dialog is closed, and also when loading failed.
            if (AppData.MemberStatus != 2)
            {
                await DisplayAlertAsync("1", "257");
            }
        }
        /// <summary>
        /// Handles menu taps. Some page names are special actions (logout, switching between
        /// menus); any other value is passed straight to NavigateAsync.
        /// </summary>
        private async void Tap(string page)
        {
            PopupUpdateView = false;
            // From is cleared so that a value set earlier by UpdateTap does not affect the next
            // page.
            AppData.From = "";
            if (page == "VNDFansPage")
            {
                if (Device.RuntimePlatform == Device.iOS)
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
            else if (page == "VNDCustomerPage")
            {
                await NavigationService.NavigateAsync("CustomerChatPage");
            }
            else if (page == "Logout")
            {
                var res = await DisplayAlertAsync("1", "127", "128", "129");
                if (res)
                {
                    // On logout the current order is cleared and LoginStatus is set to 0 before
                    // returning to the exchange page.
                    AppData.Order = null;
                    AppData.LoginStatus = 0;
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        if (DeviceInfo.Version.Major == 12)
                        {
                            await NavigationService.NavigateAsync("VNDExchangePage");
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("/VNDExchangePage");
                        }
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("/VNDExchangePage");
                    }
                }
            }
            else if (page == "showUpdateView")
            {
                PopupUpdateView = true;
                MenuItems = viewItemsTemp;
                // pages is set to 2, which pauses badge polling while the update menu is shown.
                pages = 2;
            }
            else if (page == "BackPage")
            {
                MenuItems = menuItemsTemp;
                pages = 1;
            }
            else
            {
                await NavigationService.NavigateAsync(page);
            }
        }
        /// <summary>
        /// Navigation for recipient-related entries in the update menu. The loading dialog stays up
        /// until NavigateAsync completes.
        /// </summary>
        private async void UpdateTap(string page)
        {
            PopupUpdateView = false;
            if (page == "VNDPaymentTypeForRecipientPage")
            {
                AppData.From = "UpdateRecipientFromMain";
            }
            using (var dialog = UserDialogs.Instance.Loading("Loading...."))
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (DeviceInfo.Version.Major == 12)
                    {
                        await NavigationService.NavigateAsync(page);
                    }
                    else
                    {
                        page = $"/{page}";
                        await NavigationService.NavigateAsync(page);
                    }
                }
                else
                {
                    await NavigationService.NavigateAsync(page);
                }
            }
        }
        private async void ViewClose()
        {
            PopupUpdateView = false;
        }
        public class BannerData
        {
            public string Id { get; set; }
            public string BackgroundImage { get; set; }

            public string Title { get; set; }
            public string When { get; set; }
            public BannerData()
            {

            }
        }
        public class NavigationItemData : Prism.Mvvm.BindableBase
        {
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
            /// IsImage and IsIcon are always opposites: an entry shows either its image or its font
            /// icon, never both.
            /// </summary>
            public bool IsImage
            {
                get
                {
                    return !String.IsNullOrEmpty(this.Image); //if not empty, return's true - i.e. show the image
                }
            }
            public bool IsIcon
            {
                get
                {
                    return String.IsNullOrEmpty(this.Image); //if not empty, return's false - i.e. hide the container
                }
            }
            public DelegateCommand<string> TapCommand { get; set; }
            public int id { get; set; }
            public NavigationItemData()
            {

            }

        }

    }
}
