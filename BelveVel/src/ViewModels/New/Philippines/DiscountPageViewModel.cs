/*
 * Loads the member's discount vouchers and sorts them into unused, used and expired lists. It lets
 * the user pick a voucher before moving on to the payment-type page. Each arrival runs
 * RefreshData. RefreshData first clears the discount ID, price, payment group and payment type in
 * AppData, then fetches the list through Data3Service and rebuilds all three collections. Tapping
 * a voucher calls CheckDiscountAsync. On code "0000" the checked price, plus the voucher's id,
 * code, payment type and payment group, are stored in AppData and the app navigates to
 * PHPPaymentTypePage.
 */
using Acr.UserDialogs;
using FFImageLoading.Forms;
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
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    public class DiscountPageViewModel : ViewModelBase
    {

        /// <summary>
        /// Holds every voucher parsed by the latest successful refresh, without filtering. Use
        /// searches it by id. It stays null until a refresh has parsed a list.
        /// </summary>
        private List<Discount> discountList { get; set; }

        private ObservableCollection<Discount> discounts;
        /// <summary>
        /// Bound to the unused tab: vouchers with status 0 that are not expired.
        /// </summary>
        public ObservableCollection<Discount> Discounts { get => discounts; set => SetProperty(ref discounts, value); }

        private ObservableCollection<Discount> usedDiscounts;
        public ObservableCollection<Discount> UsedDiscounts { get => usedDiscounts; set => SetProperty(ref usedDiscounts, value); }

        private ObservableCollection<Discount> epiredDiscounts;

        /// <summary>
        /// Bound to the expired tab; the field and property names are used as spelled.
        /// </summary>
        public ObservableCollection<Discount> EpiredDiscounts { get => epiredDiscounts; set => SetProperty(ref epiredDiscounts, value); }

        public DelegateCommand<Discount> UseCommand { get; }
        public DelegateCommand BackCommand { get; }

        public DelegateCommand RefreshDataCommand { get; }

        /// <summary>
        /// Tab captions come from the Language table and are read again each time a binding asks
        /// for them.
        /// </summary>
        public string UnusedTab1 => Language.GetString("190");
        public string UsedTab2 => Language.GetString("191");
        public string ExpiredTab3 => Language.GetString("192");


        public DiscountPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            UseCommand = new DelegateCommand<Discount>(ItemTapped);
            BackCommand = new DelegateCommand(Back);
            RefreshDataCommand = new DelegateCommand(RefreshData);
        }

        private async void Back()
        {
            await NavigationService.NavigateAsync("PHPMainPage");
        }

        private async void ItemTapped(Discount discount)
        {
            // A null parameter is ignored without any message.
            if(discount == null)
            {
                return;
            }

            try
            {
                // The loading dialog is disposed when the using block ends, including when an
                // exception leaves it.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var service = new Data3Service();
                    Result result = await service.CheckDiscountAsync(AppData.LoginToken, discount.id);

                    if (result != null)
                    {
                        // "0000" is the success code checked for every service result in these
                        // pages. Any other code shows the server's message.
                        if (result.code == "0000")
                        {
                            // The checked price is parsed as an integer, so non-numeric data
                            // throws and is reported by the catch below.
                            int price = Convert.ToInt32(result.data);
                            // These AppData values stay set for the pages that follow. The next
                            // RefreshData clears the ID, price, group and type again.
                            AppData.MemberDiscountID = discount.id;
                            AppData.MemberDiscountPrice = price;
                            AppData.MemberDiscountCode = discount.discount_code;
                            AppData.MemberPaymentType = discount.payment_type;
                            AppData.MemberPaymentGroup = discount.payment_group;
                            await NavigationService.NavigateAsync("PHPPaymentTypePage");
                        }
                        else
                        {
                            await DisplayAlertAsync("2", result.message);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }

        // 使用
        private async void Use(int? id)
        {
            if (!id.HasValue) return;
            // DefaultIfEmpty().First() yields null when no cached voucher has this id, so the next
            // check returns quietly.
            Discount discount = discountList.Where(w => w.id == id.Value).DefaultIfEmpty().First();
            if (discount == null) return;

            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var service = new Data3Service();
                    Result result = await service.CheckDiscountAsync(AppData.LoginToken, id.Value);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Same flow as ItemTapped, but it looks the voucher up by id and
                            // stores the nullable id itself.
                            int price = Convert.ToInt32(result.data);
                            AppData.MemberDiscountID = id;
                            AppData.MemberDiscountPrice = price;
                            AppData.MemberPaymentType = discount.payment_type;
                            AppData.MemberDiscountCode = discount.discount_code;
                            AppData.MemberPaymentGroup = discount.payment_group;
                            await NavigationService.NavigateAsync("PHPPaymentTypePage");
                        }
                        else
                        {
                            await DisplayAlertAsync("error", result.message);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "error", ex.Message, NavigationService);
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Refreshing on every arrival also wipes any voucher chosen earlier. Returning from
            // the payment page therefore starts with no discount selected.
            RefreshData();
        }

        public async void RefreshData()
        {
           
            try
            {
                // reset
                AppData.MemberDiscountID = null;
                AppData.MemberDiscountPrice = null;
                AppData.MemberPaymentGroup = null;
                AppData.MemberPaymentType = null;

                // Both the service call and the parsing run inside the loading dialog, so it stays
                // visible until the lists are rebuilt.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    Data3Service service = new Data3Service();
                    Result result = await service.LoadDiscountListAsync(AppData.LoginToken);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var dis = new List<Discount>();
                            JArray array = result.data as JArray;
                            // If data is not a JArray, nothing is rebuilt and the three lists keep
                            // their previous contents.
                            if (array != null)
                            {
                                foreach (var item in array)
                                {
                                    // A missing status, price or payment_type fails the (int)
                                    // conversion and sends the whole refresh to the catch. A
                                    // missing id becomes 0 and a missing payment_group also
                                    // becomes 0.
                                    int status = (int)item["status"];
                                    int id = item["id"]!=null? Convert.ToInt32(item["id"]):0;

                                    string imageUrl = item["image"]?.ToString();

                                    // image is built from a fixed service address with the id
                                    // appended as dis_m_id. ImageSource is built from the item's
                                    // own image field.
                                    Discount discount = new Discount()
                                    {
                                        id = id,
                                        discount_code = item["discount_code"]?.ToString(),
                                        expire_date = item["expire_date"]?.ToString(),
                                        price = (int)item["price"],
                                        text = item["memo"]?.ToString(),
                                        payment_type = (int)item["payment_type"],
                                        ImageSource = new DataUrlImageSource(imageUrl),
                                        image = string.Format("https://api-group.remit.example/image/DiscountImage?dis_m_id={0}", id),
                                        status = status,
                                        payment_group = item["payment_group"]==null?0: (int)item["payment_group"]
                                    };
                                    dis.Add(discount);
                                }

                                discountList = dis;
                                // The filters overlap: UsedDiscounts ignores expiry and
                                // EpiredDiscounts ignores status. A voucher with status 1 that is
                                // past its date therefore appears in both lists.
                                Discounts = new ObservableCollection<Discount>(dis.Where(c => c.status == 0 && !c.isEpired));
                                UsedDiscounts = new ObservableCollection<Discount>(dis.Where(c => c.status > 0));
                                EpiredDiscounts = new ObservableCollection<Discount>(dis.Where(c => c.isEpired));
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Error", result.message);
                        }
                    }
                    else
                    {
                        // A null result, not only an error code, gets its own generic message.
                        await DisplayAlertAsync("Error", "System Error");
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
