/*
 * Serves as the landing page of the Philippine flow. It shows the NTD-to-PHP exchange rate and
 * offers login, registration and language choices. On each arrival it loads the rate through
 * DataService and writes it into Line1. When AppData.HasDiscount is set or AppData.PromoID is
 * nonzero, it then goes straight on to the login page.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Acr.UserDialogs;

namespace BelveVel.ViewModels.New.Philippines
{
    public class ExchangePageViewModel : ViewModelBase
    {

        private string line1;
        public string Line1 { get => line1; set => SetProperty(ref line1, value); }

        public DelegateCommand LoginCommand { get; } // 登录
        public DelegateCommand RegisterCommand { get; } // 註冊
        public DelegateCommand LangCommand { get; }

        public ExchangePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            LoginCommand = new DelegateCommand(Login);
            RegisterCommand = new DelegateCommand(Register);
            LangCommand = new DelegateCommand(Lang);
        }

        // 登录
        private async void Login()
        {
            await NavigationService.NavigateAsync("PHPLoginPage"); // 导航至登录页面
        }

        // 註冊
        private async void Register()
        {
            // 首页点击注册按钮
            await NavigationService.NavigateAsync("ConsentPage");
        }

        private async void Lang()
        {
            await NavigationService.NavigateAsync("LangPage");
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    DataService service = new DataService();
                    Result result = await service.LoadRateAsync("PHP");

                    // A null result and a non-"0000" code are handled the same way, with a fixed
                    // error line.
                    if (result != null && result.code == "0000")
                    {
                        // result.data is cast straight to double and formatted into the line. For
                        // example, 1.85 becomes "1 NTD = 1.85 PHP".
                        double data = (double)result.data;
                        Line1 = string.Format("1 NTD = {0} PHP", data);
                    }
                    else
                    {
                        Line1 = "System Error";
                    }

                    // The redirect check runs whether or not the rate loaded, and it runs while
                    // the loading dialog is still open.
                    if (AppData.HasDiscount|| AppData.PromoID!=0)
                    {
                        await NavigationService.NavigateAsync("PHPLoginPage");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from the rate call, the cast or the navigation all end here.
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }
    }
}
