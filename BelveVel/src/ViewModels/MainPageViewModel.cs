/*
 * Backs the main page with no state or commands of its own, only passing both services to
 * ViewModelBase.
 */
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        public MainPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
             : base(navigationService, dialogService)
        {

        }
    }
}
