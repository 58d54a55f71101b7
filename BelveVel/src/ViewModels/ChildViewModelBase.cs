/*
 * A standalone base for child view models, built on BindableBase rather than ViewModelBase. It
 * keeps the navigation and dialog services it is given and implements IActiveAware, so
 * IsActiveChanged fires only when IsActive actually changes. It also provides empty virtual
 * Initialize and Destroy hooks for subclasses, plus alert helpers that translate their text before
 * showing it.
 */
using Prism;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using System;
using System.Threading.Tasks;

namespace BelveVel.ViewModels
{
    public abstract class ChildViewModelBase : BindableBase, IActiveAware, IInitialize, IDestructible
    {
        #region Prop


        private bool _isActive;

        protected INavigationService NavigationService { get; private set; }
        protected IPageDialogService DialogService { get; private set; }
        /// <summary>
        /// This flag is per instance, unlike the static one in ChildBaseViewModel, so each child
        /// tracks its own initialization.
        /// </summary>
        protected bool HasInitialized { get; set; }


        #endregion


        #region Event

        public event EventHandler IsActiveChanged;

        #endregion
        #region Constructor



        public ChildViewModelBase(INavigationService navigationService, IPageDialogService dialogService)
        {
            NavigationService = navigationService;
            DialogService = dialogService;
        }


        #endregion

        #region Implements

        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value, RaiseIsActiveChanged);
        }

        public virtual void Destroy()
        {
        }

        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Title and message are both passed through Language.GetString as keys before display, and
        /// the button text is always "Ok".
        /// </summary>
        public Task DisplayAlertAsync(string title, string message)
        {
            title = Language.GetString(title);
            message = Language.GetString(message);
            return DialogService.DisplayAlertAsync(title, message, "Ok");
        }

        /// <summary>
        /// All four strings are translated as keys first, and the returned bool is the dialog's
        /// answer: true when the yes button is chosen.
        /// </summary>
        public Task<bool> DisplayAlertAsync(string title, string message, string yes, string no)
        {
            title = Language.GetString(title);
            message = Language.GetString(message);
            yes = Language.GetString(yes);
            no = Language.GetString(no);
            return DialogService.DisplayAlertAsync(title, message, yes, no);
        }

        public virtual void Initialize(INavigationParameters parameters)
        {
        }
        #endregion
    }
}
