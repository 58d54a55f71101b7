/*
 * Builds the home screen of this area: a banner carousel, a main icon menu and a secondary menu,
 * all filled from values already held in AppData, with per-icon badge counts fetched from
 * Data3Service. The constructor starts LoadData without awaiting it. LoadData fills Articles,
 * MenuItems and ViewItems, then starts two timers. A 15-second timer refreshes badges while the
 * main menu is shown and, when AppData.RunMainTask is 1, redirects to IDRExchangePage after 100
 * ticks. A 10-second timer advances ScrollProgress through the banners. Tap, UpdateTap and Tap2
 * are attached to items as commands and either navigate or swap MenuItems between the two menu
 * lists, with the pages field recording which list is on screen so badge polling runs only for the
 * main one.
 */
using Acr.UserDialogs;
using Plugin.Badge;
using Plugin.Fingerprint;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using BelveVel.Views.New;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Plain data holder for a banner entry with an image, a title and a When text; its
        /// properties raise no change notifications.
        /// </summary>
        public class BannerData
        {
            public String Id { get; set; }
            public string BackgroundImage { get; set; }
            public String Title { get; set; }

            public String When { get; set; }
        }

        /// <summary>
        /// One tile of either menu, built in LoadData from a MenuIcon entry. Only Badge raises
        /// PropertyChanged through SetProperty, so the badge refresh can change it on an item
        /// already bound to the view; the other properties are plain auto-properties that the view
        /// sees only as they were when bound.
        /// </summary>
        public class NavigationItemData : Prism.Mvvm.BindableBase
        {

            public string Name { get; set; }
            public string BackgroundColor { get; set; }
            public string BackgroundImage { get; set; }
            public string Icon { get; set; }
            public string Description { get; set; }

            /// <summary>
            /// Written by LoadData and its timer from the server's Badge value, with null mapped to
            /// 0.
            /// </summary>
            int badge; public int Badge { get => badge; set => SetProperty(ref badge, value); }

            public int ItemCount { get; set; }

            public string ItemLine { get; set; }

            public string Page { get; set; }

            public string Image { get; set; }
            /// <summary>
            /// IsImage and IsIcon are always opposites: a non-empty Image shows the picture,
            /// otherwise the Icon value is used.
            /// </summary>
            public bool IsImage { get { return !string.IsNullOrEmpty(Image); } }
            public bool IsIcon { get { return string.IsNullOrEmpty(Image); } }

            public int PageType { get; set; }

            /// <summary>
            /// Bound to Tap, or to UpdateTap for RecipientPage entries of the secondary menu; both
            /// take a page key string.
            /// </summary>
            public DelegateCommand<string> TapCommand { get; set; }

            /// <summary>
            /// Matched against MenuIcon.id when badge counts from the server are applied to
            /// existing items.
            /// </summary>
            public int id { get; set; }

    }


        private string banner = null;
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

        /// <summary>
        /// Index of the banner on screen; the 10-second timer in LoadData cycles it from 0 up to
        /// images_count - 1 and back to 0.
        /// </summary>
        private int scrollProgress = 0;
        public int ScrollProgress
        {
            get
            {
                return scrollProgress;
            }
            set
            {
                SetProperty(ref scrollProgress, value);
            }
        }

        private ObservableCollection<BannerData> banners;
        public ObservableCollection<BannerData> Banners
        {
            get
            {
                return banners;
            }
            set
            {
                SetProperty(ref banners, value);
            }
        }

        /// <summary>
        /// The two built menu lists are kept so Tap can swap MenuItems between them without
        /// rebuilding: menuItemsTemp is the main menu, viewItemsTemp the secondary one shown on
        /// "showUpdateView" and also held by ViewItems.
        /// </summary>
        private ObservableCollection<NavigationItemData> menuItemsTemp;
        private ObservableCollection<NavigationItemData> viewItemsTemp;

        private ObservableCollection<NavigationItemData> menuItems;
        public ObservableCollection<NavigationItemData> MenuItems
        {
            get
            {
                return menuItems;
            }
            set
            {
                SetProperty(ref menuItems, value);
            }
        }

        private ObservableCollection<ArticleData> articles;

        public ObservableCollection<ArticleData> Articles
        {
            get
            {
                return articles;
            }
            set
            {
                
                SetProperty(ref articles, value);
            }
        }

        private ObservableCollection<NavigationItemData> viewItems;

        public ObservableCollection<NavigationItemData> ViewItems
        {
            get
            {
                return viewItems;
            }
            set
            {

                SetProperty(ref viewItems, value);
            }
        }

        /// <summary>
        /// Number of banners, read by the carousel timer on each tick.
        /// </summary>
        public int images_count { get; set; }

        public DelegateCommand TapCommand { get; set; }

        public DelegateCommand ViewCloseCommand { get; set; }

        private NavigationItemData itemData { get; set; }

        /// <summary>
        /// Set true only by the "showUpdateView" key in Tap; every other Tap call, UpdateTap and
        /// ViewClose clear it.
        /// </summary>
        private bool popupUpdateView;
        public bool PopupUpdateView
        {
            get
            {
                return popupUpdateView;
            }
            set
            {
                SetProperty(ref popupUpdateView, value);
            }
        }

        /// <summary>
        /// The member discount is reset first, so a discount chosen earlier does not carry into
        /// this screen.
        /// </summary>
        public MainPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {

            AppData.MemberDiscountID = null;
            AppData.MemberDiscountPrice = null;

            ViewCloseCommand = new DelegateCommand(() =>
            {
                ViewClose();
            });

            // LoadData is async void, so the constructor returns before menus and banners are
            // filled; the loading dialog covers the wait.
            LoadData();
            // Resolved through DependencyService, so each platform project supplies its own
            // implementation.
            DependencyService.Get<ISystemService>().UnlockScreenshot();
        }

        /// <summary>
        /// Counts 15-second ticks while AppData.RunMainTask is 1; as an instance field it starts at
        /// 0 only for a new view model.
        /// </summary>
        int run_count = 0;

        /// <summary>
        /// 1 while the main menu is in MenuItems, 2 while the secondary menu replaces it; the badge
        /// timer polls only when it is 1.
        /// </summary>
        private int pages = 1;


        /// <summary>
        /// Every step runs inside the loading dialog and the try block, so an exception from the
        /// network, reflection or an image download skips the remaining steps and shows ErrorNotice
        /// instead.
        /// </summary>
        private async void LoadData()
        {
            using (UserDialogs.Instance.Loading("Loading....", null, null, true, null))
            {
                try
                {

                    Data3Service service = new Data3Service();
                    var results = await service.LoadMeunIconListAsync(AppData.LoginToken);
                    // "0000" is the success code; any other code or a null result skips the badge
                    // update and goes on to build the menus.
                    if (results != null && results.code == "0000")
                    {
                        // data is deserialized only when it is a JSON array; any other shape gives
                        // null and is ignored.
                        var list = (results.data as Newtonsoft.Json.Linq.JArray)?.ToObject<List<MenuIcon>>();
                        if (list != null)
                        {
                            // Badges are bound to the UI, so the update is marshalled to the main
                            // thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                foreach (var item in MenuItems)
                                {
                                    var c = list.FirstOrDefault(c => c.id == item.id);
                                    if (c != null)
                                    {
                                        item.Badge = c.Badge ?? 0;
                                        if (Device.RuntimePlatform == Device.iOS)
                                        {
                                            // On iOS the app icon badge is set for each matching
                                            // item in turn, so the last match in MenuItems order
                                            // wins.
                                            CrossBadge.Current.SetBadge(c.Badge ?? 0);
                                        }
                                    }

                                }
                            });
                        }
                    }

                    // The callback's return value decides whether the timer continues: true keeps
                    // it, false stops it. When AppData.RunMainTask is not 1 it returns false at
                    // the first tick, so badges are refreshed only once, 15 seconds in.
                    Device.StartTimer(TimeSpan.FromSeconds(15), () =>
                    {
                        if (pages == 1)
                        {
                            // The network call runs on a thread-pool task so the timer callback
                            // returns at once; the result comes back to the main thread as in the
                            // first load.
                            Task.Run(async () =>
                            {
                                Data3Service service = new Data3Service();
                                var results = await service.LoadMeunIconListAsync(AppData.LoginToken);
                                if (results != null && results.code == "0000")
                                {
                                    var list = (results.data as Newtonsoft.Json.Linq.JArray)?.ToObject<List<MenuIcon>>();
                                    if (list != null)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            foreach (var item in MenuItems)
                                            {
                                                var c = list.FirstOrDefault(c => c.id == item.id);
                                                if (c != null)
                                                {
                                                    item.Badge = c.Badge ?? 0;
                                                    if (Device.RuntimePlatform == Device.iOS)
                                                    {
                                                        CrossBadge.Current.SetBadge(c.Badge ?? 0);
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
                            run_count++;
                            // At 100 ticks of 15 seconds, that is 1500 seconds or 25 minutes, the
                            // screen navigates to IDRExchangePage and the timer stops.
                            if (run_count == 100)
                            {
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    // On iOS major version 12 a relative navigation pushes the
                                    // page; in the other cases the leading slash makes Prism
                                    // navigate absolutely, replacing the navigation stack.
                                    if (DeviceInfo.Version.Major == 12)
                                    {
                                        _ = NavigationService.NavigateAsync("IDRExchangePage");
                                    }
                                    else
                                    {
                                        _ = NavigationService.NavigateAsync("/IDRExchangePage");
                                    }
                                }
                                else
                                {
                                    _ = NavigationService.NavigateAsync("/IDRExchangePage");
                                }
                                return false;
                            }
                            return true;
                        }
                        return false;
                    });


                    // The discount is cleared again and the currency fixed to "IDR" for pages
                    // opened from here.
                    AppData.MemberDiscountID = null;
                    AppData.MemberDiscountPrice = null;

                    AppData.Currency = "IDR";

                    // Starts with one default banner so the carousel has an image if
                    // AppData.Banners is null.
                    List<ArticleData> images = new List<ArticleData>();

                    images.Add(new ArticleData()
                    {
                        BackgroundImage = AppData.DefaultBannerLocationPath,
                        TapCommand = new DelegateCommand<string>(Tap2)
                    });
                    Articles = new ObservableCollection<ArticleData>(images);

                    List<NavigationItemData> itemMenu = new List<NavigationItemData>();
                    List<NavigationItemData> viewMenu = new List<NavigationItemData>();


                    // Icon names from MenuIcon are looked up as fields of GrialIconsFont by
                    // reflection; the field's value as a string becomes Icon, and a name with no
                    // matching public static field yields null.
                    Type type = typeof(GrialIconsFont);

                    if (AppData.MenuIcons != null)
                    {
                        // Types 0 and 1 form the main menu, ordered by Sort; type 2 below forms
                        // the secondary menu, and other types appear in neither.
                        var menuIcons = AppData.MenuIcons.Where(c => c.Type == 1 || c.Type == 0).OrderBy(c => c.Sort).ToList();
                        if (menuIcons.Count > 0)
                        {
                            foreach (var item in menuIcons)
                            {
                                // For admins (IsAdmin not 0) entries whose Page contains
                                // MessagesPage or GiftPage are skipped; other users get every
                                // entry.
                                if (AppData.IsAdmin != 0 && (item.Page.Contains("MessagesPage")
                                     || item.Page.Contains("GiftPage")))
                                {

                                }
                                else
                                {
                                    itemMenu.Add(new NavigationItemData
                                    {
                                        id = item.id,
                                        Name = item.Name,
                                        BackgroundColor = item.BackgroundColor,
                                        Badge = item.Badge ?? 0,
                                        Description = item.Description,
                                        Icon = type.GetField(item.Icon)?.GetValue(null)?.ToString(),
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
                        var menuIcons = AppData.MenuIcons.Where(c => c.Type == 2).OrderBy(c => c.Sort).ToList();
                        if (menuIcons.Count > 0)
                        {
                            foreach (var item in menuIcons)
                            {
                                var click = new NavigationItemData
                                {
                                    id = item.id,
                                    Name = item.Name,
                                    BackgroundColor = item.BackgroundColor,
                                    Badge = item.Badge ?? 0,
                                    Description = item.Description,
                                    Icon = type.GetField(item.Icon)?.GetValue(null)?.ToString(),
                                    ItemCount = item.ItemCount ?? 0,
                                    Page = item.Page,
                                    Image = item.Image
                                };

                                // RecipientPage entries go through UpdateTap, which may set
                                // AppData.From before navigating; the rest use Tap.
                                if (item.Page.Contains("RecipientPage"))
                                {
                                    click.TapCommand = new DelegateCommand<string>(UpdateTap);
                                }
                                else
                                {
                                    click.TapCommand = new DelegateCommand<string>(Tap);
                                }

                                viewMenu.Add(click);
                            }
                        }
                    }
                    // MenuItems and ViewItems get the same collection objects as the temp fields,
                    // so later swaps in Tap reuse these instances.
                    menuItemsTemp = new ObservableCollection<NavigationItemData>(itemMenu);
                    viewItemsTemp = new ObservableCollection<NavigationItemData>(viewMenu);

                    MenuItems = menuItemsTemp;
                    ViewItems = viewItemsTemp;

                    // ClickTo is a one-shot flag, reset before navigating so a later load does not
                    // open IDRMessagesPage again.
                    if (AppData.ClickTo == 1)
                    {
                        AppData.ClickTo = 0;
                        await NavigationService.NavigateAsync("IDRMessagesPage");
                    }


                    // Each banner image is fetched through ImageService one at a time and
                    // BackgroundImage gets the value SaveImageByUrl returns; Articles is replaced
                    // once all are done, dropping the default banner.
                    if (AppData.Banners != null)
                    {
                        ImageService imageService = new ImageService();
                        images = new List<ArticleData>();
                        foreach (var item in AppData.Banners)
                        {
                            var articleData = new ArticleData()
                            {
                                ActionUrl = item.ActionUrl,
                                TapCommand = new DelegateCommand<string>(Tap2),

                            };
                            articleData.BackgroundImage = await imageService.SaveImageByUrl(item.ImageUrl);


                            images.Add(articleData);
                        }
                        Articles = new ObservableCollection<ArticleData>(images);
                    }

                    // With 0 or 1 image no carousel timer starts. With three banners images_count
                    // is 3 and ScrollProgress steps 0, 1, 2, 0 every 10 seconds; the callback
                    // always returns true, so the timer never stops itself.
                    if (images.Count > 1)
                    {
                        images_count = images.Count;
                        Device.StartTimer(TimeSpan.FromSeconds(10), () =>
                        {

                            if (ScrollProgress < (images_count - 1))
                            {
                                ScrollProgress = ScrollProgress + 1;
                            }
                            else
                            {
                                ScrollProgress = 0;
                            }
                            return true;
                        });
                    }
                }
                catch (Exception exp)
                {
                    await ErrorNotice.Notice(DialogService, "Error", exp.Message, NavigationService);
                }
            }

            // Runs after the loading dialog closes, whether or not loading failed; any
            // MemberStatus other than 2 gets the alert.
            if (AppData.MemberStatus != 2)
            {
                await DisplayAlertAsync("1", "257");
            }
        }






        /// <summary>
        /// Passes the banner target to WebPage both as the "url" navigation parameter and through
        /// AppData.ViewURL.
        /// </summary>
        private async void Tap2(string url)
        {
            var p = new NavigationParameters();
            p.Add("url", url);


            AppData.ViewURL = url;

            await NavigationService.NavigateAsync("WebPage", p);
        }


        /// <summary>
        /// Dispatches on a page key: a few keys map to other pages or to in-place actions, and any
        /// other value is passed to NavigateAsync as a page name or URI.
        /// </summary>
        private async void Tap(string page)
        {
            PopupUpdateView = false;

            // Clearing From keeps a marker set by UpdateTap from reaching pages opened here.
            AppData.From = "";


            if (page == "IDRFansPage")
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
            else if (page == "IDRCustomerPage")
            {
                await NavigationService.NavigateAsync("CustomerChatPage");
            }
            else if (page == "Logout")
            {
                // del is true only when the user confirms; then the order and login status are
                // cleared and the stack is reset to IDRExchangePage, relatively on iOS 12.
                var del = await DisplayAlertAsync("1", "127", "128", "129");

                if (del == true)
                {
                    AppData.Order = null;
                    AppData.LoginStatus = 0;
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        if (DeviceInfo.Version.Major == 12)
                        {
                            await NavigationService.NavigateAsync("IDRExchangePage");
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("/IDRExchangePage");
                        }
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("/IDRExchangePage");
                    }
                }



            }
            else if (page == "showUpdateView")
            {
                // Shows the secondary menu in place of the main one; pages = 2 also pauses badge
                // polling in LoadData's timer.
                PopupUpdateView = true;
                MenuItems = viewItemsTemp;
                pages = 2;
            }
            else if (page == "BackPage")
            {
                // Restores the main menu and resumes badge polling.
                MenuItems = menuItemsTemp;
                pages = 1;
            }
            else
            {
                await NavigationService.NavigateAsync(page);
            }
            
        }



        /// <summary>
        /// Navigation for RecipientPage entries of the secondary menu, run under a loading dialog;
        /// only the key "IDRRecipientPage" sets AppData.From to "UpdateRecipientFromMain".
        /// </summary>
        private async void UpdateTap(string page)
        {
            PopupUpdateView = false;

            if (page == "IDRRecipientPage")
            {
                AppData.From = "UpdateRecipientFromMain";
                
            }


            using (UserDialogs.Instance.Loading("Loading....", null, null, true, null))
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (DeviceInfo.Version.Major == 12)
                    {
                        await NavigationService.NavigateAsync(page);
                    }
                    else
                    {
                        // On iOS versions other than 12 the slash makes navigation absolute,
                        // resetting the stack; other platforms navigate relatively here, unlike
                        // the logout path in Tap.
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
        /// Only hides the popup; MenuItems and pages keep whatever Tap last set.
        /// </summary>
        private async void ViewClose()
        {
            PopupUpdateView = false;
        }

    }
}
