/*
 * Loads the logged-in member's point summary and point history each time the page is shown, and
 * exposes them for binding. OnNavigatedTo copies the cached AppData.Point and calls
 * Data3Service.LoadPoint2ListAsync with AppData.LoginToken. On code "0000" it fills the last-year
 * fields and the log list from the JSON data object; any other code, or a null result, shows an
 * alert instead. Back returns to the main page.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;

namespace BelveVel.ViewModels.New.Philippines
{
    public class PointPageViewModel : ViewModelBase
    {

        int point;
        public int Point {
            get { return point; }
            set { SetProperty(ref point, value); }
        }



        int last_year_point;
        public int Last_year_point
        {
            get { return last_year_point; }
            set { SetProperty(ref last_year_point, value); }
        }

        /// <summary>
        /// Holds label text built in OnNavigatedTo, not a date value.
        /// </summary>
        string expriry_date;
        public string Expriry_date
        {
            get { return expriry_date; }
            set { SetProperty(ref expriry_date, value); }
        }

        string last_year;
        public string Last_year
        {
            get { return last_year; }
            set { SetProperty(ref last_year, value); }
        }



        System.Collections.ObjectModel.ObservableCollection<PointLog> poingLogs;
        public System.Collections.ObjectModel.ObservableCollection<PointLog> PoinLogs
        {
            get { return poingLogs; }
            set { SetProperty(ref poingLogs, value); }
        }

        public DelegateCommand BackCommand { get; }

        public PointPageViewModel(INavigationService navigationService,
    IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            BackCommand = new DelegateCommand(OnBack);
        }

        private async void OnBack()
        {
           
            await NavigationService.NavigateAsync("PHPMainPage");
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                // The using block disposes the loading dialog on every exit, including the early
                // returns after an alert.
                using (var progress = UserDialogs.Instance.Loading("Loading...."))
                {
                    // Point is taken from AppData, not from the service response.
                    Point = AppData.Point;
                    Data3Service data3Service = new Data3Service();

                    Result result = await data3Service.LoadPoint2ListAsync(AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            List<PointLog> list = new List<PointLog>();
                            var data = result.data as JObject;
                            if (data != null)
                            {
                                Last_year = data["last_year"]?.ToString() + " Point";
                                // The explicit int cast throws if last_year_point is missing or
                                // not numeric; that exception ends in the catch below and is
                                // reported through ErrorNotice.
                                Last_year_point = (int)data["last_year_point"];
                                // The label comes from the device clock, not from the response: if
                                // the current year is Y, it reads "{Y-1} Point Expriry
                                // date:Y/12/31 23:59:59".
                                Expriry_date = string.Format("{0} Point Expriry date:{1}/12/31 23:59:59", DateTime.Now.AddYears(-1).Year, DateTime.Now.Year);
                                var logs = data["logs"] as JArray;
                                if (logs != null)
                                {
                                    // Each entry's fields are read with ?. and ToString, so a
                                    // missing field becomes null instead of throwing.
                                    foreach (var item in logs)
                                    {
                                        list.Add(new PointLog()
                                        {
                                            Date = item["date"]?.ToString(),
                                            Log = item["log"]?.ToString(),
                                            Point = item["point"]?.ToString()
                                        });
                                    }

                                    // The collection is replaced as a whole, so the binding sees a
                                    // single change; if logs is absent, the previous list stays.
                                    PoinLogs = new System.Collections.ObjectModel.ObservableCollection<PointLog>(list);
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Fail", result.message);
                            return;
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Fail", "System Error");
                        return;
                    }

                }
            }
            catch (Exception e)
            {
                await ErrorNotice.Notice(DialogService, "Error", e.Message, NavigationService);
            }
        }

    }
}
