/*
 * Sets the page title from the localized key "16" and adds no other behaviour to ViewModelBase.
 */
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using System.Text;

namespace BelveVel.ViewModels
{
    public class CheckPageViewModel : ViewModelBase
    {
        public CheckPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.Title = Language.GetString("16");
        }
    }
}
