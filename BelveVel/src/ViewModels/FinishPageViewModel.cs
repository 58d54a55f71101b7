/*
 * Backs a finish page that has no state or commands beyond what ViewModelBase provides.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace BelveVel.ViewModels
{
    public class FinishPageViewModel : ViewModelBase
    {
        public FinishPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
        }
    }
}
