/*
 * View model with no state, commands or logic of its own; it only hands the navigation and dialog
 * services to ViewModelBase.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class ShowBankAccountPageViewModel : ViewModelBase
    {
        public ShowBankAccountPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {

        }
    }
}
