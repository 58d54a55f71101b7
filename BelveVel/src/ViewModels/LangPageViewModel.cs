/*
 * Lets the user pick one of four languages. Each tap stores a numeric code in AppData.Language,
 * downloads that language's key/value strings through DataService, replaces AppData.LangObjects
 * with them and navigates onward. Tap1 to Tap3 choose between a pre-register page and a regular
 * page using AppData.isPreRegister. Tap4 is gated by AppData.CanThai and goes to the login page. A
 * result code other than "0000", or a null data array, shows an error alert and the page stays
 * where it is.
 */
using System;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;

namespace BelveVel.ViewModels
{
    public class LangPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Title is replaced only when the current AppData.Language equals the VND enum value;
        /// otherwise it keeps what the base class set. The labels and the prompt go straight into
        /// backing fields, so no change notifications are raised and the view reads them when it
        /// binds.
        /// </summary>
        public LangPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            if (AppData.Language == (int)Models.Language.Types.VND)
            {
                Title = "Chọn ngôn ngữ";
            }
            langName1 = "印尼";
            langName2 = "菲律賓";
            langName3 = "越南";
            langName4 = "泰國";
            selectLang = "請選擇語言：";
            Tap1Command = new DelegateCommand(Tap1);
            Tap2Command = new DelegateCommand(Tap2);
            Tap3Command = new DelegateCommand(Tap3);
            Tap4Command = new DelegateCommand(Tap4);
        }
        /// <summary>
        /// SelectLang is the prompt text shown above the four choices.
        /// </summary>
        private string selectLang;
        public string SelectLang
        {
            get => selectLang;
            set => SetProperty(ref selectLang, value);
        }

        /// <summary>
        /// Tap1 stores language code 1 and leads to the IDR exchange pages. AppData.Language is
        /// assigned before the request, so it keeps the new code even when loading fails.
        /// </summary>
        private async void Tap1()
        {
            AppData.Language = 1;
            DataService service = new DataService();
            Result rst = await service.LoadLangDataAsync(AppData.Language);
            // Only "0000" counts as success; any other code leads to the generic "Language Error"
            // alert.
            if (rst.code == "0000")
            {
                JArray ja = (JArray)rst.data;
                if (ja != null)
                {
                    // A fresh list replaces the previous one, so strings from an earlier choice
                    // are not mixed in. A missing "key" or "value" becomes null through the ?.
                    // operator, and the entry is still added.
                    AppData.LangObjects = new System.Collections.Generic.List<LangObject>();
                    foreach (var item in ja)
                    {
                        var key = item["key"]?.ToString();
                        var value = item["value"]?.ToString();
                        AppData.LangObjects.Add(new LangObject
                        {
                            key = key,
                            value = value
                        });
                    }
                    // isPreRegister decides which variant of the exchange page opens next.
                    if (AppData.isPreRegister)
                    {
                        // The leading "/" makes this an absolute navigation, so the language page
                        // is not left on the stack.
                        await NavigationService.NavigateAsync("/IDRExchangePrePage");
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("/IDRExchangePage");
                    }
                }
                else
                {
                    await DisplayAlertAsync("Error", "Language Error");
                }
            }
            else
            {
                await DisplayAlertAsync("Error", "Language Error");
            }
        }

        /// <summary>
        /// Tap2 follows the same steps as Tap1 with code 2 and the VND exchange pages.
        /// </summary>
        private async void Tap2()
        {
            AppData.Language = 2;
            DataService service = new DataService();
            Result rst = await service.LoadLangDataAsync(AppData.Language);
            if (rst.code == "0000")
            {
                JArray ja = (JArray)rst.data;
                if (ja != null)
                {
                    AppData.LangObjects = new System.Collections.Generic.List<LangObject>();
                    foreach (var item in ja)
                    {
                        var key = item["key"]?.ToString();
                        var value = item["value"]?.ToString();
                        AppData.LangObjects.Add(new LangObject
                        {
                            key = key,
                            value = value
                        });
                    }
                    if (AppData.isPreRegister)
                    {
                        await NavigationService.NavigateAsync("/VNDExchangePrePage");
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("/VNDExchangePage");
                    }
                }
                else
                {
                    await DisplayAlertAsync("Error", "Language Error");
                }
            }
            else
            {
                await DisplayAlertAsync("Error", "Language Error");
            }

        }

        /// <summary>
        /// Tap3 follows the same steps with code 3 and the PHP exchange pages.
        /// </summary>
        private async void Tap3()
        {
            AppData.Language = 3;
            DataService service = new DataService();
            Result rst = await service.LoadLangDataAsync(AppData.Language);
            if (rst.code == "0000")
            {
                JArray ja = (JArray)rst.data;
                if (ja != null)
                {
                    AppData.LangObjects = new System.Collections.Generic.List<LangObject>();
                    foreach (var item in ja)
                    {
                        var key = item["key"]?.ToString();
                        var value = item["value"]?.ToString();
                        AppData.LangObjects.Add(new LangObject
                        {
                            key = key,
                            value = value
                        });
                    }
                    if (AppData.isPreRegister)
                    {
                        await NavigationService.NavigateAsync("/PHPExchangePrePage");
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("/PHPExchangePage");
                    }
                }
                else
                {
                    await DisplayAlertAsync("Error", "Language Error");
                }
            }
            else
            {
                await DisplayAlertAsync("Error", "Language Error");
            }
        }

        /// <summary>
        /// Tap4 uses code 4. When CanThai is 0 it returns before AppData.Language is touched, so
        /// the previous language and string list stay in place.
        /// </summary>
        private async void Tap4()
        {
            if (AppData.CanThai == 0)
            {
                await DisplayAlertAsync("Warning", "暫不開放泰國");
                return;
            }
            AppData.Language = 4;
            DataService service = new DataService();
            Result rst = await service.LoadLangDataAsync(AppData.Language);
            if (rst.code == "0000")
            {
                JArray ja = (JArray)rst.data;
                if (ja != null)
                {
                    AppData.LangObjects = new System.Collections.Generic.List<LangObject>();
                    foreach (var item in ja)
                    {
                        var key = item["key"]?.ToString();
                        var value = item["value"]?.ToString();
                        AppData.LangObjects.Add(new LangObject
                        {
                            key = key,
                            value = value
                        });
                    }
                    // Unlike the other taps, this one ignores isPreRegister and always opens
                    // LoginPage.
                    await NavigationService.NavigateAsync("/LoginPage");
                }
                else
                {
                    await DisplayAlertAsync("Error", "Language Error");
                }
            }
            else
            {
                await DisplayAlertAsync("Error", "Language Error");
            }
        }

        /// <summary>
        /// LangName1 to LangName4 hold the labels for the four choices and are set once in the
        /// constructor.
        /// </summary>
        private string langName1;
        public string LangName1
        {
            get { return langName1; }
            set { SetProperty(ref langName1, value); }
        }

        private string langName2;
        public string LangName2
        {
            get { return langName2; }
            set { SetProperty(ref langName2, value); }
        }

        private string langName3;
        public string LangName3
        {
            get { return langName3; }
            set { SetProperty(ref langName3, value); }
        }

        private string langName4;
        public string LangName4
        {
            get { return langName4; }
            set { SetProperty(ref langName4, value); }
        }
        public DelegateCommand<string> LangCommand { get; set; }
        public DelegateCommand Tap1Command { get; set; }
        public DelegateCommand Tap2Command { get; set; }
        public DelegateCommand Tap3Command { get; set; }
        public DelegateCommand Tap4Command { get; set; }
    }
}
