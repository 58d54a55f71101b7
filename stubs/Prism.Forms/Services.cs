// Stand-in for Prism.Forms' page dialog service, EventToCommandBehavior and Prism.Plugin.Popups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Services
{
    /// <summary>
    /// Declares only the two alert overloads, while Prism's IPageDialogService also declares
    /// DisplayActionSheetAsync, so callers of that method do not compile against this stub.
    /// </summary>
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
    }

    public class PageDialogService : IPageDialogService
    {
        readonly Page page;

        public PageDialogService() { }
        public PageDialogService(Page page) { this.page = page; }

        Page Target => Application.Current?.MainPage ?? page;

        public Task DisplayAlertAsync(string title, string message, string cancelButton) => Target.DisplayAlert(title, message, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            Target.DisplayAlert(title, message, acceptButton, cancelButton);
    }
}

namespace Prism.Behaviors
{
    /// <summary>
    /// Has no EventArgsConverter or EventArgsConverterParameter, which Prism's
    /// EventToCommandBehavior offers, so the command gets the event arguments as they are or
    /// through EventArgsParameterPath.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsParameterPathProperty = BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        EventInfo eventInfo;
        Delegate handler;
        VisualElement associated;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public string EventArgsParameterPath { get => (string)GetValue(EventArgsParameterPathProperty); set => SetValue(EventArgsParameterPathProperty, value); }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            associated = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: Can't find any event named '{EventName}' on attached type");
            handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            eventInfo?.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            associated = null;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = associated.BindingContext;

        void OnEventRaised(object sender, EventArgs eventArgs)
        {
            if (Command == null) return;
            var parameter = CommandParameter;
            if (parameter == null && !string.IsNullOrWhiteSpace(EventArgsParameterPath))
            {
                parameter = eventArgs;
                foreach (var name in EventArgsParameterPath.Split('.'))
                    parameter = parameter?.GetType().GetRuntimeProperty(name)?.GetValue(parameter);
            }
            else if (parameter == null)
                parameter = eventArgs;
            if (Command.CanExecute(parameter)) Command.Execute(parameter);
        }
    }
}

namespace Prism.Plugin.Popups
{
    public static class PopupRegistrationExtensions
    {
        static bool hooked;

        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry registry)
        {
            if (!hooked)
            {
                hooked = true;
                PopupNavigation.Instance.Popped += (s, e) => PageUtilities.OnDevicePopped(e.Page, PageUtilities.Top());
            }
            return registry.Register(typeof(INavigationService), typeof(PopupPageNavigationService));
        }

        /// <summary>
        /// Returns the registry unchanged and registers nothing, whereas the Prism.Plugin.Popups
        /// method registers a popup-based IDialogService.
        /// </summary>
        public static IContainerRegistry RegisterPopupDialogService(this IContainerRegistry registry) => registry;
    }

    public class PopupPageNavigationService : PageNavigationService
    {
        protected override Task Push(Page from, Page page) =>
            page is PopupPage popup ? PopupNavigation.Instance.PushAsync(popup, false) : base.Push(from, page);

        protected override async Task ClearForAbsolute(List<Page> old)
        {
            var popups = PopupNavigation.Instance.PopupStack;
            old.AddRange(popups);
            if (popups.Count > 0) await Guard(() => PopupNavigation.Instance.PopAllAsync(false));
            await base.ClearForAbsolute(old);
        }

        public override async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null)
        {
            if (!(Page is PopupPage popup) || !PopupNavigation.Instance.PopupStack.Contains(popup))
                return await base.GoBackAsync(parameters);
            await Guard(() => PopupNavigation.Instance.RemovePageAsync(popup, false));
            return Completed(popup, PageUtilities.Top(), parameters);
        }
    }
}
