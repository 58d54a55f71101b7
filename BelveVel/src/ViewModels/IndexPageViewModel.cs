/*
 * Loads live USD exchange rates when the page is shown and turns them into five display strings,
 * Line1 to Line5, labelled NTD, VND, PHP, THB and IDR. OnNavigatedTo fetches one JSON object from
 * DataService while a loading indicator is shown. For each currency pair it reads the "Exrate"
 * value and writes either a formatted rate or a localized fallback from Language.GetString into
 * the matching line. Each line is handled on its own, so a missing or unparsable pair only affects
 * its own line. BackCommand resets navigation to the login page.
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
    public class IndexPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Only BackCommand is wired here; Line1 to Line5 stay null until OnNavigatedTo fills them.
        /// </summary>
        public IndexPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(Back);
        }
        public DelegateCommand BackCommand { get; set; }
        /// <summary>
        /// Line1 to Line5 are bound display text, and SetProperty raises a change notification only
        /// when the new string differs from the stored one.
        /// </summary>
        private string line1;
        public string Line1
        {
            get { return line1; }
            set { SetProperty(ref line1, value); }
        }

        private string line2;
        public string Line2
        {
            get { return line2; }
            set { SetProperty(ref line2, value); }
        }

        private string line3;
        public string Line3
        {
            get { return line3; }
            set { SetProperty(ref line3, value); }
        }

        private string line4;
        public string Line4
        {
            get { return line4; }
            set { SetProperty(ref line4, value); }
        }

        private string line5;
        public string Line5
        {
            get { return line5; }
            set { SetProperty(ref line5, value); }
        }
        /// <summary>
        /// Rates are fetched again on every navigation to this page. The method is async void, so
        /// the try/catch below is the only place its failures are handled. The base call runs first
        /// so ViewModelBase still sees the parameters.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                // Disposing the loading indicator when the using block exits also covers the
                // exception path, so the indicator is gone before the catch shows its alert.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
                {
                    DataService service = new DataService();
                    JObject data = await service.LoadRealRateAsync();
                    // With no data at all, every line gets its fallback text in the else branch
                    // below.
                    if (data != null)
                    {

                        // The JObject indexer returns null for a key that is not present, which
                        // the null checks below rely on to choose the fallback.
                        JToken tw = data["USDTWD"];
                        JToken vn = data["USDVND"];
                        JToken ph = data["USDPHP"];
                        JToken th = data["USDTHB"];
                        JToken id = data["USDIDR"];
                        if (tw != null)
                        {
                            JToken exrate = tw["Exrate"];
                            if (exrate != null)
                            {
                                double tmp = 0.0;
                                // TryParse without a culture argument uses the current culture's
                                // number format. Worked example: an Exrate of 30.4567 parses, is
                                // rounded to 30.46, formats with "0.000" as 30.460, and sets Line1
                                // to "1 USD = 30.460   NTD ".
                                if (double.TryParse(exrate.ToString(), out tmp))
                                {
                                    // AwayFromZero only changes the result at an exact midpoint.
                                    // There it rounds away from zero instead of to the even digit.
                                    tmp = Math.Round(tmp, 2, MidpointRounding.AwayFromZero);
                                    Line1 = "1 USD = " + tmp.ToString("0.000") + "   NTD ";
                                }
                                else
                                {
                                    // Each line has one fallback key, used in all three failure
                                    // paths and in the null-data branch. Line1 uses "157" and the
                                    // keys run up to "161" for Line5.
                                    Line1 = Language.GetString("157");
                                }
                            }
                            else
                            {
                                Line1 = Language.GetString("157");
                            }
                        }
                        else
                        {
                            Line1 = Language.GetString("157");
                        }

                        // Same parse, round and format steps as for Line1, applied to the USDVND
                        // pair and writing Line2.
                        if (vn != null)
                        {
                            JToken exrate = vn["Exrate"];
                            if (exrate != null)
                            {
                                double tmp = 0.0;
                                if (double.TryParse(exrate.ToString(), out tmp))
                                {
                                    tmp = Math.Round(tmp, 2, MidpointRounding.AwayFromZero);
                                    Line2 = "1 USD = " + tmp.ToString("0.000") + "   VND ";
                                }
                                else
                                {
                                    Line2 = Language.GetString("158");
                                }
                            }
                            else
                            {
                                Line2 = Language.GetString("158");
                            }
                        }
                        else
                        {
                            Line2 = Language.GetString("158");
                        }
                        // Same steps for the USDPHP pair, writing Line3.
                        if (ph != null)
                        {
                            JToken exrate = ph["Exrate"];
                            if (exrate != null)
                            {
                                double tmp = 0.0;
                                if (double.TryParse(exrate.ToString(), out tmp))
                                {
                                    tmp = Math.Round(tmp, 2, MidpointRounding.AwayFromZero);
                                    Line3 = "1 USD = " + tmp.ToString("0.000") + "   PHP ";
                                }
                                else
                                {
                                    Line3 = Language.GetString("159");
                                }
                            }
                            else
                            {
                                Line3 = Language.GetString("159");
                            }
                        }
                        else
                        {
                            Line3 = Language.GetString("159");
                        }

                        // Same steps for the USDTHB pair, writing Line4.
                        if (th != null)
                        {
                            JToken exrate = th["Exrate"];
                            if (exrate != null)
                            {
                                double tmp = 0.0;
                                if (double.TryParse(exrate.ToString(), out tmp))
                                {
                                    tmp = Math.Round(tmp, 2, MidpointRounding.AwayFromZero);
                                    Line4 = "1 USD = " + tmp.ToString("0.000") + "   THB ";
                                }
                                else
                                {
                                    Line4 = Language.GetString("160");
                                }
                            }
                            else
                            {
                                Line4 = Language.GetString("160");
                            }
                        }
                        else
                        {
                            Line4 = Language.GetString("160");
                        }
                        // Same steps for the USDIDR pair, writing Line5.
                        if (id != null)
                        {
                            JToken exrate = id["Exrate"];
                            if (exrate != null)
                            {
                                double tmp = 0.0;
                                if (double.TryParse(exrate.ToString(), out tmp))
                                {
                                    tmp = Math.Round(tmp, 2, MidpointRounding.AwayFromZero);
                                    Line5 = "1 USD = " + tmp.ToString("0.000") + "   IDR ";
                                }
                                else
                                {
                                    Line5 = Language.GetString("161");
                                }
                            }
                            else
                            {
                                Line5 = Language.GetString("161");
                            }
                        }
                        else
                        {
                            Line5 = Language.GetString("161");
                        }
                    }
                    else
                    {
                        // Without a response object, all five lines show their fallback text at
                        // once.
                        Line1 = Language.GetString("157");
                        Line2 = Language.GetString("158");
                        Line3 = Language.GetString("159");
                        Line4 = Language.GetString("160");
                        Line5 = Language.GetString("161");
                    }

                }

            }
            catch (Exception ex)
            {
                // The exception message is shown in a dialog. Lines already assigned before the
                // failure keep their new values; the rest keep whatever they held before.
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }
        /// <summary>
        /// The URI starts with "/", so Prism treats it as absolute and replaces the navigation
        /// stack with LoginPage inside a NavigationPage.
        /// </summary>
        private async void Back()
        {
            await NavigationService.NavigateAsync("/NavigationPage/LoginPage");
        }

    }
}
