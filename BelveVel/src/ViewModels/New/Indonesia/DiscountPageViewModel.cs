/*
 * Lists the user's discount coupons in three tabs and lets the user apply one to the transfer.
 * RefreshData runs on every arrival at the page and through the refresh command. It loads the
 * coupons, keeps the full list in discountList and splits it into unused, used and expired
 * collections. Tapping a coupon asks the server to check it. On "0000", the returned amount, the
 * coupon id and the coupon code are stored in AppData and the rate page opens.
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
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class DiscountPageViewModel : ViewModelBase
    {
        private ObservableCollection<Discount> discounts;

        public ObservableCollection<Discount> Discounts
        {
            get { return discounts; }
            set { SetProperty(ref discounts, value); }
        }
        private ObservableCollection<Discount> usedDiscounts;

        public ObservableCollection<Discount> UsedDiscounts
        {
            get { return usedDiscounts; }
            set { SetProperty(ref usedDiscounts, value); }
        }
        private ObservableCollection<Discount> epiredDiscounts;

        public ObservableCollection<Discount> EpiredDiscounts
        {
            get { return epiredDiscounts; }
            set { SetProperty(ref epiredDiscounts, value); }
        }

        /// <summary>
        /// Full list from the last successful load; Use looks coupons up in it by id.
        /// </summary>
        List<Discount> discountList { get; set; }

        public DelegateCommand<Discount> UseCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand RefreshDataCommand { get; }

        public string UnusedTab1 => Models.Language.GetString("190");
        public string UsedTab2 => Models.Language.GetString("191");
        public string ExpiredTab3 => Models.Language.GetString("192");

        public DiscountPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            UseCommand = new DelegateCommand<Discount>(ItemTapped);
            BackCommand = new DelegateCommand(Back);
            RefreshDataCommand = new DelegateCommand(RefreshData);
        }
        private async void Back()
        {
            await NavigationService.NavigateAsync("IDRMainPage");
        }
        /// <summary>
        /// Same flow as ItemTapped, but it starts from an id. It returns without a message when the
        /// id is null or matches no coupon.
        /// </summary>
        private async void Use(int? id)
        {
            if (!id.HasValue) return;
            // DefaultIfEmpty().First() yields null when no coupon has this id, which the next line
            // checks.
            var model = discountList.Where(w => w.id == id.Value).DefaultIfEmpty().First();
            if (model == null) return;
            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var dataService = new Data3Service();
                    var result = await dataService.CheckDiscountAsync(AppData.LoginToken, id.Value);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // The server returns the discount amount; Convert.ToInt32 throws for
                            // non-numeric data, and the catch below shows that error.
                            var m = Convert.ToInt32(result.data);
                            AppData.MemberDiscountID = id;
                            AppData.MemberDiscountPrice = m;
                            AppData.MemberDiscountCode = model.discount_code;
                            await NavigationService.NavigateAsync("IDRRatePage");
                        }
                        else await DisplayAlertAsync("Error", result.message);
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Bound to UseCommand. A null result from the check shows nothing, and a code other than
        /// "0000" shows the server message.
        /// </summary>
        private async void ItemTapped(Discount discount)
        {
            if (discount == null) return;
            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var dataService = new Data3Service();
                    var result = await dataService.CheckDiscountAsync(AppData.LoginToken, discount.id);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Same conversion as in Use. For example, data of 50 stores a
                            // MemberDiscountPrice of 50.
                            var m = Convert.ToInt32(result.data);
                            AppData.MemberDiscountID = discount.id;
                            AppData.MemberDiscountPrice = m;
                            AppData.MemberDiscountCode = discount.discount_code;
                            await NavigationService.NavigateAsync("IDRRatePage");
                        }
                        else await DisplayAlertAsync("Error", result.message);
                    }
                }
            }
            catch(Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            this.RefreshData();
        }
        /// <summary>
        /// The three collections are replaced only when the result is "0000" and data is a JArray;
        /// otherwise the previous lists stay on screen.
        /// </summary>
        public async void RefreshData()
        {
            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var dataService = new Data3Service();
                    var result = await dataService.LoadDiscountListAsync(AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var tempList = new List<Discount>();
                            var tokenData = result.data as JArray;
                            if (tokenData != null)
                            {
                                foreach (var item in tokenData)
                                {
                                    // status, price and payment_type use explicit int casts, which
                                    // throw if the field is missing. id falls back to 0 instead.
                                    var status = (int)item["status"];
                                    int id = item["id"] != null ? Convert.ToInt32(item["id"]) : 0;

                                    string image = item["image"]?.ToString();

                                    // ImageSource is built from the image field as a data URL. The
                                    // image property instead holds a server address built from the
                                    // coupon id.
                                    var model = new Discount
                                    {
                                        id = id,
                                        discount_code = item["discount_code"]?.ToString(),
                                        expire_date = item["expire_date"]?.ToString(),
                                        price = (int)item["price"],
                                        text = item["memo"]?.ToString(),
                                        payment_type = (int)item["payment_type"],
                                        ImageSource = new FFImageLoading.Forms.DataUrlImageSource(image),
                                        image = string.Format("https://api.remit-service.example/image/DiscountImage?dis_m_id={0}", id),
                                        status = status
                                    };

                                    tempList.Add(model);
                                }
                                discountList = tempList;
                                // The split is not exclusive. A coupon with status 1 that is also
                                // expired appears in both Used and Expired, while one with status
                                // 0 that is expired appears only in Expired.
                                Discounts = new ObservableCollection<Discount>(tempList.Where(c => c.status == 0 && !c.isEpired));
                                UsedDiscounts = new ObservableCollection<Discount>(tempList.Where(c => c.status > 0));
                                EpiredDiscounts = new ObservableCollection<Discount>(tempList.Where(c => c.isEpired));
                            }

                        }
                        else
                            await DisplayAlertAsync("Error", result.message);
                    }
                    else
                        await DisplayAlertAsync("Error", "System error");
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }
    }
}
