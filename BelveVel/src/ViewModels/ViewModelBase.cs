/*
 * Base class for the app's Prism view models. It keeps the navigation and dialog services for
 * subclasses and implements the navigation and destroy hooks as empty virtual methods that
 * subclasses override as needed. Its alert helpers pass titles and messages through
 * Language.GetString before showing them, so callers may pass keys such as "1" or "185" instead of
 * display text.
 */
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using BelveVel.Models;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using BelveVel.Service;

namespace BelveVel.ViewModels
{
    public class ViewModelBase : BindableBase, INavigationAware, IDestructible
    {
        /// <summary>
        /// Both services are set only in the constructors, so subclasses can read them but never
        /// replace them.
        /// </summary>
        protected INavigationService NavigationService { get; private set; }
        protected IPageDialogService DialogService { get; private set; }

        private IEventAggregator _eventAggregator;
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public ViewModelBase(INavigationService navigationService, IPageDialogService dialogService)
        {
            NavigationService = navigationService;
            DialogService = dialogService;


        }

        public ViewModelBase(INavigationService navigationService, IPageDialogService dialogService, IEventAggregator eventAggregator)
        {
            NavigationService = navigationService;
            DialogService = dialogService;

        }



        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        public virtual void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        public virtual void Destroy()
        {

        }

        #region Display
        /// <summary>
        /// Translates the title and message; the button is always the literal "Ok".
        /// </summary>
        public Task DisplayAlertAsync(string title, string message)
        {
            title = Language.GetString(title);
            message = Language.GetString(message);

            return DialogService.DisplayAlertAsync(title, message, "Ok");

        }

        /// <summary>
        /// The button text is passed on as given, without translation.
        /// </summary>
        public Task DisplayAlertAsync(string title, string message, string button)
        {

            title = Language.GetString(title);
            message = Language.GetString(message);

            return DialogService.DisplayAlertAsync(title, message, button);
        }

        /// <summary>
        /// All four strings are translated. The result is true when the user picks the yes button.
        /// </summary>
        public Task<bool> DisplayAlertAsync(string title, string message, string yes, string no)
        {
            title = Language.GetString(title);
            message = Language.GetString(message);
            yes = Language.GetString(yes);
            no = Language.GetString(no);

            return DialogService.DisplayAlertAsync(title, message, yes, no);
        }
        #endregion
    }
}
