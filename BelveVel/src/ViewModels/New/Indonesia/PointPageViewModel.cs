/*
 * Shows the member's point balance, last year's points with their end-of-year expiry, and the
 * point history. Each navigation to the page reloads the data from Data3Service using
 * AppData.LoginToken, under a loading dialog. Server errors are shown as alerts, and exceptions go
 * to ErrorNotice.
 */
using Prism.Navigation;
using Prism.Commands;
using Prism.Services;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using BelveVel.Models;
using BelveVel.Service;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using Acr.UserDialogs;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class PointPageViewModel : ViewModelBase
    {
        private int point;
        public int Point
        {
            get { return point; }
            set { SetProperty(ref this.point, value); }
        }

        private int last_year_point;
        public int Last_year_point
        {
            get { return last_year_point; }
            set { SetProperty(ref this.last_year_point, value); }
        }

        private string last_year;
        public string Last_year
        {
            get { return last_year; }
            set { SetProperty(ref this.last_year, value); }
        }

        private string expriry_date;
        public string Expriry_date
        {
            get { return expriry_date; }
            set { SetProperty(ref this.expriry_date, value); }
        }

        private ObservableCollection<PointLog> poingLogs;
        public ObservableCollection<PointLog> PoinLogs
        {
            get { return poingLogs; }
            set { SetProperty(ref this.poingLogs, value); }
        }

        public DelegateCommand BackCommand { get; }

        public PointPageViewModel(INavigationService navigationService
            , IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Kembali";
            BackCommand = new DelegateCommand(OnBack);
        }

        /// <summary>
        /// Uses relative navigation to IDRMainPage and does not pop this page.
        /// </summary>
        async void OnBack()
        {

            await NavigationService.NavigateAsync("IDRMainPage");
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {

                    // The balance comes from AppData, not from the server reply.
                    Point = AppData.Point;

                    var service = new Data3Service();

                    var r = await service.LoadPoint2ListAsync(AppData.LoginToken);


                    if (r != null)
                    {
                        if (r.code == "0000")
                        {
                            List<PointLog> list = new List<PointLog>();

                            var data = r.data as JObject;

                            if (data != null)
                            {
                                Last_year = data["last_year"]?.ToString() + " Poin";
                                // The int cast throws when "last_year_point" is missing or null,
                                // which lands in the catch below.
                                Last_year_point = (int)data["last_year_point"];
                                // Labels points from the previous calendar year as usable until
                                // the last second of the current year, based on the device clock.
                                Expriry_date = string.Format("Poin {0} batas penggunaan sampai:{1}/12/31 23:59:59", (DateTime.Now.AddYears(-1).Year), DateTime.Now.Year);
                                var logs = data["logs"] as JArray;
                                // The log list is replaced only when "logs" is an array; otherwise
                                // the list from an earlier visit stays on screen.
                                if (logs != null)
                                {
                                    foreach (var log in logs)
                                    {
                                        // Each field is read with ?., so a missing date, log or
                                        // point gives null in place of an error.
                                        list.Add(new PointLog()
                                        {
                                            Date = log["date"]?.ToString(),
                                            Log = log["log"]?.ToString(),
                                            Point = log["point"]?.ToString()
                                        });
                                    }
                                    PoinLogs = new ObservableCollection<PointLog>(list);
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Error", r.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Gagal", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }
    }
}
