/*
 * Backs a customer help page. It labels the back button by country, loads a Q&A page address from
 * Data3Service into Url, and sends the user to the country's main page on back. The address load
 * starts in the constructor and is not awaited, so Url is filled in later and reaches the view
 * through its change notification.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Threading.Tasks;

namespace BelveVel.ViewModels
{
    public class CustomerPageViewModel : ViewModelBase
    {
        private string backStr;
        public string BackStr
        {
            get => backStr;
            set => SetProperty(ref backStr, value);
        }

        private string url;
        public string Url
        {
            get => url;
            set => SetProperty(ref url, value);
        }

        public DelegateCommand BackCommand { get; }
        public CustomerPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // A country id other than IDR, VND or PHP leaves BackStr null.
            if (AppData.CountryId == (int)Models.Language.Types.IDR)
            {
                BackStr = "kembali";
            }
            else if (AppData.CountryId == (int)Models.Language.Types.VND)
            {
                BackStr = "Quay lại";
            }
            else if (AppData.CountryId == (int)Models.Language.Types.PHP)
            {
                BackStr = "Back";
            }

            // Not awaited, so the constructor returns before the service answers.
            LoadQandAUrl();

            BackCommand = new DelegateCommand(OnBack);
        }

        private async Task LoadQandAUrl()
        {
            Data3Service dataService = new Data3Service();
            Result result = await dataService.LoadQandAUrl(AppData.Language);
            // Url is set only when the result is non-null and its code is "0000". A null result or
            // any other code leaves Url as it was, which is null at first.
            if(result != null)
            {
                if(result.code == "0000")
                {
                    Url = result.data.ToString();
                }
            }
        }

        private async void OnBack()
        {
            // For a country id outside the three, the back command does nothing.
            if (AppData.CountryId == (int)Models.Language.Types.IDR)
            {
                await NavigationService.NavigateAsync("IDRMainPage");
            }
            else if (AppData.CountryId == (int)Models.Language.Types.VND)
            {
                await NavigationService.NavigateAsync("VNDMainPage");
            }
            else if (AppData.CountryId == (int)Models.Language.Types.PHP)
            {
                await NavigationService.NavigateAsync("PHPMainPage");
            }
        }
    }
}
