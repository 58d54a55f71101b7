// Stand-in for Prism.Forms navigation: URI navigation, parameters, page hooks and the per-page navigation service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Common
{
    public interface IPageAware
    {
        Page Page { get; set; }
    }

    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        protected ParametersBase() { }

        protected ParametersBase(string query)
        {
            foreach (var part in (query ?? "").TrimStart('?').Split('&'))
            {
                if (part.Length == 0) continue;
                var i = part.IndexOf('=');
                Add(Uri.UnescapeDataString(i < 0 ? part : part.Substring(0, i)), i < 0 ? "" : Uri.UnescapeDataString(part.Substring(i + 1)));
            }
        }

        public object this[string key] => entries.FirstOrDefault(e => e.Key == key).Value;

        public void Add(string key, object value) => entries.Add(new KeyValuePair<string, object>(key, value));

        public T GetValue<T>(string key) => entries.Where(e => e.Key == key).Select(e => Convert<T>(e.Value)).FirstOrDefault();

        public IEnumerable<T> GetValues<T>(string key) => entries.Where(e => e.Key == key).Select(e => Convert<T>(e.Value)).ToList();

        static T Convert<T>(object value)
        {
            if (value == null || value is T) return (T)value;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.Parse(type, value.ToString()) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class PageUtilities
    {
        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T v) action(v);
            if (view is BindableObject b && b.BindingContext is T vm && !ReferenceEquals(vm, view)) action(vm);
        }

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters) =>
            Shown(page, p => InvokeViewAndViewModelAction<INavigatedAware>(p, v => v.OnNavigatedFrom(parameters)));

        public static void OnNavigatedTo(Page page, INavigationParameters parameters) =>
            Shown(page, p => InvokeViewAndViewModelAction<INavigatedAware>(p, v => v.OnNavigatedTo(parameters)));

        static void Shown(Page page, Action<Page> action)
        {
            if (page == null) return;
            action(page);
            if (page is NavigationPage n) Shown(n.CurrentPage, action);
            else if (page is TabbedPage t) Shown(t.CurrentPage, action);
        }

        /// <summary>
        /// Only NavigationPage and TabbedPage children are destroyed. Prism's DestroyPage also
        /// tears down the master and detail of a MasterDetailPage, which here keep their view
        /// models.
        /// </summary>
        public static void DestroyPage(Page page)
        {
            if (page == null) return;
            if (page is NavigationPage n) foreach (var child in n.Navigation.NavigationStack.Reverse()) DestroyPage(child);
            else if (page is TabbedPage t) foreach (var child in t.Children.ToList()) DestroyPage(child);
            InvokeViewAndViewModelAction<IDestructible>(page, v => v.Destroy());
            page.Behaviors.Clear();
            page.BindingContext = null;
        }

        public static NavigationPage GetNavigationParent(Page page)
        {
            for (var e = page?.Parent; e != null; e = e.Parent)
            {
                if (e is NavigationPage n) return n;
                if (!(e is TabbedPage)) return null;
            }
            return null;
        }

        public static IReadOnlyList<Page> ModalStack => Application.Current?.MainPage?.Navigation.ModalStack ?? new Page[0];

        public static Page Top() => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? ModalStack.LastOrDefault() ?? Application.Current?.MainPage;

        internal static void OnDevicePopped(Page popped, Page target)
        {
            if (PageNavigationService.Busy > 0) return;
            var parameters = new NavigationParameters();
            OnNavigatedFrom(popped, parameters);
            OnNavigatedTo(target, parameters);
            DestroyPage(popped);
        }
    }
}

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }
        void Add(string key, object value);
        T GetValue<T>(string key);
        IEnumerable<T> GetValues<T>(string key);
    }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        public NavigationParameters() { }
        public NavigationParameters(string query) : base(query) { }
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigatingAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware, INavigatingAware { }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null);
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null);
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null);
        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null);
    }

    public static class PageNavigationRegistry
    {
        internal static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        public static IEnumerable<(string Key, Type Page, Type ViewModel)> Registrations =>
            Pages.Select(p => (p.Key, p.Value, ViewModelLocator.Registered.TryGetValue(p.Value, out var vm) ? vm : null)).ToList();
    }

    public class PageNavigationService : INavigationService, IPageAware
    {
        internal static int Busy;

        public Page Page { get; set; }

        static Application App => Application.Current;

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null) => NavigateAsync(uri.OriginalString, parameters);

        /// <summary>
        /// Every push and pop here is made without animation, and there are no useModalNavigation
        /// or animated arguments; Prism animates by default.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null)
        {
            try
            {
                var q = name.IndexOf('?');
                // Everything after the first question mark is the query of the last segment only.
                // For example, "/NavigationPage/ViewA?id=5" gives segments NavigationPage and
                // ViewA, with id=5 added to ViewA's parameters, while "ViewA?x=1/ViewB" gives the
                // single segment ViewA with x set to "1/ViewB". Prism instead reads a separate
                // query on each segment.
                var segments = (q < 0 ? name : name.Substring(0, q)).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (segments.Length == 0) throw new ArgumentException($"'{name}' names no page.");
                var created = new List<(Page Page, INavigationParameters Parameters)>();
                var shown = new List<(Page Page, INavigationParameters Parameters)>();
                var tops = new List<Page>();
                NavigationPage nav = null;
                for (var i = 0; i < segments.Length; i++)
                {
                    var p = new NavigationParameters(i == segments.Length - 1 && q >= 0 ? name.Substring(q) : null);
                    if (parameters != null) foreach (var e in parameters) p.Add(e.Key, e.Value);
                    var page = CreatePage(segments[i], p, created);
                    shown.Add((page, p));
                    if (nav != null && !(page is NavigationPage)) await Guard(() => nav.PushAsync(page, false));
                    else tops.Add(page);
                    if (page is NavigationPage np) nav = np;
                }
                foreach (var (page, p) in created)
                {
                    PageUtilities.InvokeViewAndViewModelAction<IInitialize>(page, v => v.Initialize(p));
                    PageUtilities.InvokeViewAndViewModelAction<INavigatingAware>(page, v => v.OnNavigatingTo(p));
                }
                var absolute = name.StartsWith("/") || App.MainPage == null;
                var from = absolute ? PageUtilities.Top() : Page ?? App.MainPage;
                var old = absolute ? new[] { App.MainPage }.Concat(PageUtilities.ModalStack).Where(x => x != null).ToList() : null;
                if (absolute)
                {
                    await ClearForAbsolute(old);
                    App.MainPage = tops[0];
                }
                var pushFrom = absolute ? tops[0] : from;
                foreach (var page in absolute ? tops.Skip(1) : tops)
                {
                    await Guard(() => Push(pushFrom, page));
                    pushFrom = page;
                }
                PageUtilities.OnNavigatedFrom(from, shown.Last().Parameters);
                foreach (var (page, p) in shown)
                {
                    PageUtilities.InvokeViewAndViewModelAction<INavigatedAware>(page, v => v.OnNavigatedTo(p));
                    if (page is TabbedPage t) PageUtilities.OnNavigatedTo(t.CurrentPage, p);
                }
                old?.ForEach(PageUtilities.DestroyPage);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        protected virtual async Task ClearForAbsolute(List<Page> old)
        {
            while (PageUtilities.ModalStack.Count > 0)
                await Guard(() => App.MainPage.Navigation.PopModalAsync(false));
        }

        protected virtual Task Push(Page from, Page page)
        {
            var nav = from as NavigationPage ?? PageUtilities.GetNavigationParent(from);
            return nav != null && !(page is NavigationPage) ? nav.PushAsync(page, false) : App.MainPage.Navigation.PushModalAsync(page, false);
        }

        public virtual async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null)
        {
            try
            {
                var page = Page ?? App.MainPage;
                var nav = page as NavigationPage ?? PageUtilities.GetNavigationParent(page);
                Page popped = null;
                if (nav != null && nav.Navigation.NavigationStack.Count > 1)
                    await Guard(async () => popped = await nav.PopAsync(false));
                else if (PageUtilities.ModalStack.Count > 0)
                    await Guard(async () => popped = await App.MainPage.Navigation.PopModalAsync(false));
                else
                    throw new InvalidOperationException("Cannot go back from the application's main page.");
                return Completed(popped, PageUtilities.Top(), parameters);
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        public async Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            try
            {
                var nav = Page as NavigationPage ?? PageUtilities.GetNavigationParent(Page) ?? App.MainPage as NavigationPage
                    ?? throw new InvalidOperationException("The page is not inside a NavigationPage.");
                var removed = nav.Navigation.NavigationStack.Skip(1).Reverse().ToList();
                await Guard(() => nav.PopToRootAsync(false));
                PageUtilities.OnNavigatedFrom(removed.FirstOrDefault(), parameters ?? new NavigationParameters());
                PageUtilities.OnNavigatedTo(nav.CurrentPage, parameters ?? new NavigationParameters());
                removed.ForEach(PageUtilities.DestroyPage);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        protected INavigationResult Completed(Page popped, Page target, INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            PageUtilities.OnNavigatedFrom(popped, parameters);
            PageUtilities.OnNavigatedTo(target, parameters);
            PageUtilities.DestroyPage(popped);
            return new NavigationResult { Success = true };
        }

        protected static async Task Guard(Func<Task> action)
        {
            Busy++;
            try { await action(); }
            finally { Busy--; }
        }

        Page CreatePage(string key, INavigationParameters parameters, List<(Page, INavigationParameters)> created)
        {
            // A key must name a registered page exactly. Relative segments such as ../, which
            // Prism accepts for going back, are looked up as keys here and fail with
            // KeyNotFoundException, which is caught into a failed result.
            if (!PageNavigationRegistry.Pages.TryGetValue(key, out var type))
                throw new KeyNotFoundException($"No page is registered for navigation with the key '{key}'.");
            var page = (Page)PrismApplicationBase.Current.Container.Resolve(type);
            if (ViewModelLocator.GetAutowireViewModel(page) == null) ViewModelLocator.SetAutowireViewModel(page, true);
            created.Add((page, parameters));
            if (page is NavigationPage nav)
                nav.Popped += (s, e) => PageUtilities.OnDevicePopped(e.Page, nav.CurrentPage);
            if (page is TabbedPage tabbed)
            {
                var active = tabbed.CurrentPage;
                SetActive(active, true);
                tabbed.CurrentPageChanged += (s, e) =>
                {
                    SetActive(active, false);
                    SetActive(active = tabbed.CurrentPage, true);
                };
                // Each createTab value must be a plain registered key, and each tab is built with
                // the TabbedPage's own parameters. Prism's NavigationPage|Key form for wrapping a
                // tab is not parsed.
                foreach (var tab in parameters.GetValues<string>("createTab"))
                    tabbed.Children.Add(CreatePage(tab, parameters, created));
                var selected = parameters.GetValue<string>("selectedTab");
                if (selected != null && PageNavigationRegistry.Pages.TryGetValue(selected, out var selectedType))
                    tabbed.CurrentPage = tabbed.Children.FirstOrDefault(c => c.GetType() == selectedType) ?? tabbed.CurrentPage;
            }
            return page;
        }

        static void SetActive(Page page, bool value)
        {
            if (page == null) return;
            PageUtilities.InvokeViewAndViewModelAction<IActiveAware>(page, v => v.IsActive = value);
            if (page is NavigationPage n) SetActive(n.CurrentPage, value);
        }
    }
}

namespace Prism.Navigation.Xaml
{
    public static class Navigation
    {
        public static readonly BindableProperty NavigationServiceProperty =
            BindableProperty.CreateAttached("NavigationService", typeof(INavigationService), typeof(Navigation), null);

        public static INavigationService GetNavigationService(Page page)
        {
            if (page.GetValue(NavigationServiceProperty) is INavigationService service) return service;
            service = PrismApplicationBase.Current.Container.Resolve<INavigationService>();
            if (service is IPageAware aware) aware.Page = page;
            page.SetValue(NavigationServiceProperty, service);
            return service;
        }
    }
}

namespace Prism.Services.Dialogs
{
    public class DialogParameters : ParametersBase { }
}
