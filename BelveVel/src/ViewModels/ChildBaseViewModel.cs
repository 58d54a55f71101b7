/*
 * Adds Prism's IActiveAware to ViewModelBase. Setting IsActive to a new value raises
 * IsActiveChanged, while setting the current value again raises nothing because SetProperty skips
 * its callback.
 */
using Prism;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System;

namespace BelveVel.ViewModels
{
    public class ChildBaseViewModel : ViewModelBase, IActiveAware
    {
        private bool isActive;
        /// <summary>
        /// The flag is static, so one value is shared by every instance of every subclass.
        /// </summary>
        protected static bool HasInitialized { get; set; }

        public bool IsActive
        {
            get { return isActive; }
            set { SetProperty(ref isActive, value, RaiseIsActiveChanged); }
        }

        public event EventHandler IsActiveChanged;

        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        public ChildBaseViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
        }
    }
}
