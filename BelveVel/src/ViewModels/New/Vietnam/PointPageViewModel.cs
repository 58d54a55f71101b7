/*
 * Loads the signed-in member's point history and last year's point total from the data service
 * when the page is shown, and displays them. The current balance comes from the AppData.Point
 * cache, not from this request. A success code of "0000" fills the summary fields and the log
 * list. A failure code shows the server's message, a null result shows a generic error, and
 * exceptions go to ErrorNotice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class PointPageViewModel : ViewModelBase
    {
        private int point;
        private int last_year_point;
        private string expriry_date;
        private string last_year;
        private ObservableCollection<PointLog> poingLogs;

        public int Point { get => point; set => SetProperty(ref point, value); }
        public int Last_year_point { get => last_year_point; set => SetProperty(ref last_year_point, value); }
        public string Expriry_date { get => expriry_date; set => SetProperty(ref expriry_date, value); }
        public string Last_year { get => last_year; set => SetProperty(ref last_year, value); }
        public ObservableCollection<PointLog> PoinLogs { get => poingLogs; set => SetProperty(ref poingLogs, value); }
        public DelegateCommand BackCommand { get; }
        public PointPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {

            BackCommand = new DelegateCommand(OnBack);
        }
        /// <summary>
        /// This is a relative navigation, so the main page is pushed on top of the current stack
        /// rather than replacing it.
        /// </summary>
        async void OnBack()
        {
            await NavigationService.NavigateAsync("VNDMainPage");
        }
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {
                // The loading dialog is disposed when the using block ends, including on the early
                // return and when an exception leaves the block.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    Point = AppData.Point;
                    Data3Service data3 = new Data3Service();
                    // The request is authenticated with the cached AppData.LoginToken.
                    Result result = await data3.LoadPoint2ListAsync(AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            List<PointLog> pointLogs = new List<PointLog>();
                            var data = result.data as JObject;
                            if (data != null)
                            {
                                
                                Last_year = string.Format("{0} Tổng điểm thưởng", data["last_year"]);
                                // The explicit cast throws if "last_year_point" is missing or not
                                // numeric. The catch below then reports the error, and the logs
                                // are not loaded.
                                Last_year_point = (int)data["last_year_point"];
                                
                                // Both years come from the device clock, not from the server. If
                                // the current year is Y, the text names Y-1 as the points year and
                                // 31/12/Y as their end.
                                Expriry_date = string.Format("Điểm thưởng {0} có hạn sử dụng đến:31/12/{1} 23:59:59", DateTime.Now.AddYears(-1).Year, DateTime.Now.Year);
                                var logs = (data["logs"] as JArray);
                                // When "logs" is absent or not an array, PoinLogs is left as it
                                // was and is not cleared.
                                if (logs != null)
                                {
                                    foreach (var item in logs)
                                    {
                                        // The null-conditional reads turn a missing field into a
                                        // null string instead of an exception.
                                        pointLogs.Add(new PointLog()
                                        {
                                            Date = item["date"]?.ToString(),
                                            Log = item["log"]?.ToString(),
                                            Point = item["point"]?.ToString()
                                        });
                                    }
                                    // A new collection replaces the old one, so the binding is
                                    // refreshed through SetProperty instead of through per-item
                                    // change events.
                                    PoinLogs = new ObservableCollection<PointLog>(pointLogs);
                                }
                            }

                        }
                        else
                        {
                            await DisplayAlertAsync("Thất bại", result.message);
                            return;
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("2", "System Error");
                    }
                }

            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService);
            }

        }
    }
}
