/*
 * Lists the user's discounts fetched from Data3Service and splits them into unused, used and
 * expired collections for three tabs. Each arrival on the page calls RefreshData, which parses the
 * JSON array into Discount objects and keeps the full list in discountList. Tapping a discount
 * asks the service to check it. On code "0000" the discount's id, the returned price, its code and
 * its payment type are written to AppData and the payment type page is opened. Other codes show
 * the server message, and exceptions are passed to ErrorNotice.
 */
using Prism.Navigation;
using Prism.Services;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelveVel.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelveVel.Service;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using FFImageLoading.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class DiscountPageViewModel : ViewModelBase
    {
        private ObservableCollection<Discount> discounts = null;
        private ObservableCollection<Discount> usedDiscounts = null;
        private ObservableCollection<Discount> epiredDiscounts = null;
        /// <summary>
        /// Full parsed list from the last successful refresh; Use looks discounts up here by id, so
        /// it is null until RefreshData has filled it.
        /// </summary>
        private List<Discount> discountList { get; set; }
        public ObservableCollection<Discount> Discounts
        {
            get { return this.discounts; }
            set
            {
                this.SetProperty(ref this.discounts, value);
            }
        }

        public ObservableCollection<Discount> UsedDiscounts
        {
            get { return this.usedDiscounts; }
            set
            {
                this.SetProperty(ref this.usedDiscounts, value);
            }
        }
        public ObservableCollection<Discount> EpiredDiscounts
        {
            get { return this.epiredDiscounts; }
            set
            {
                this.SetProperty(ref this.epiredDiscounts, value);
            }
        }

        public DelegateCommand<Discount> UseCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand RefreshDataCommand { get; }

        /// <summary>
        /// Tab captions are read from Language on every get rather than stored.
        /// </summary>
        public string UnusedTab1
        {
            get
            {
                return Language.GetString("190");
            }
        }
        public string UsedTab2
        {
            get
            {
                return Language.GetString("191");
            }
        }
        public string ExpiredTab3
        {
            get
            {
                return Language.GetString("192");
            }
        }

        public DiscountPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.UseCommand = new DelegateCommand<Discount>(ItemTapped);
            this.BackCommand = new DelegateCommand(Back);
            this.RefreshDataCommand = new DelegateCommand(RefreshData);
        }
        private async void Back()
        {
            await this.NavigationService.NavigateAsync("VNDMainPage");
        }

        /// <summary>
        /// Receives the tapped Discount itself; a null tap returns before any loading dialog or
        /// request.
        /// </summary>
        private async void ItemTapped(Models.Discount discount)
        {

            if (discount == null)
            {
                return;
            }
            try
            {
                using (UserDialogs.Instance.Loading("Loading....", null, null, true))
                {
                    Data3Service service = new Data3Service();
                    // The check sends only the login token and the discount id; the price to apply
                    // comes back in result.data.
                    Result result = await service.CheckDiscountAsync(AppData.LoginToken, discount.id);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            // Convert.ToInt32 throws FormatException for non-numeric data; the
                            // catch below reports it.
                            int priceDiscount = Convert.ToInt32(result.data);
                            // These four AppData values are written together and only after a
                            // successful check, so a failed check leaves any earlier selection as
                            // it was.
                            AppData.MemberDiscountID = discount.id;
                            AppData.MemberDiscountPrice = priceDiscount;
                            AppData.MemberDiscountCode = discount.discount_code;
                            AppData.MemberPaymentType = discount.payment_type;
                            // Returning from inside the using block still disposes the loading
                            // dialog before the method ends.
                            await this.NavigationService.NavigateAsync("VNDPaymentTypePage");
                            return;
                        }
                        else
                        {
                            // Only a non-"0000" code gets an alert here; a null result ends
                            // silently.
                            await DisplayAlertAsync("Error", result.message);
                        }
                    }


                }
            }
            catch (Exception err)
            {
                await ErrorNotice.Notice(this.DialogService, "Error", err.Message, this.NavigationService);
            }
        }

        /// <summary>
        /// Same flow as ItemTapped but takes an id and resolves the Discount from discountList. A
        /// null id returns early, and so does an id not in the list, because DefaultIfEmpty yields
        /// null and no service call is made.
        /// </summary>
        private async void Use(int? id)
        {
            if (id == null)
            {
                return;
            }
            var discount = discountList.Where(w => w.id == id.Value).DefaultIfEmpty().First();
            if (discount == null)
            {
                return;
            }
            try
            {
                using (UserDialogs.Instance.Loading("Loading....", null, null, true))
                {
                    Data3Service service = new Data3Service();
                    Result result = await service.CheckDiscountAsync(AppData.LoginToken, id.Value);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            int priceDiscount = Convert.ToInt32(result.data);
                            // Stores the nullable id that was passed in, where ItemTapped stores
                            // discount.id.
                            AppData.MemberDiscountID = id;
                            AppData.MemberDiscountPrice = priceDiscount;
                            AppData.MemberDiscountCode = discount.discount_code;
                            AppData.MemberPaymentType = discount.payment_type;
                            await this.NavigationService.NavigateAsync("VNDPaymentTypePage");
                            return;
                        }
                        else
                        {
                            await DisplayAlertAsync("Error", result.message);
                        }
                    }


                }
            }
            catch (Exception err)
            {
                await ErrorNotice.Notice(this.DialogService, "Error", err.Message, this.NavigationService);
            }
        }

        /// <summary>
        /// Runs on every navigation to the page, including returns from other pages, so the tabs
        /// are rebuilt from the server each time.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            RefreshData();
        }



        /// <summary>
        /// Public and also bound through RefreshDataCommand, so the view can trigger the same
        /// reload.
        /// </summary>
        public async void RefreshData()
        {
            try
            {
                using (UserDialogs.Instance.Loading("Loading....", null, null, true))
                {


                    Data3Service service = new Data3Service();
                    Result result = await service.LoadDiscountListAsync(AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            List<Discount> list = new List<Discount>();
                            // If data is not a JArray nothing is replaced, and the previously
                            // shown collections stay as they were.
                            JArray jArray = result.data as JArray;
                            if (jArray != null)
                            {
                                foreach (JToken item in jArray)
                                {
                                    // status, price and payment_type use explicit int casts, which
                                    // throw when the field is missing or not numeric and abandon
                                    // the whole refresh through the catch; id falls back to 0 when
                                    // absent.
                                    int status = (int)item["status"];
                                    int id = item["id"] != null ? Convert.ToInt32(item["id"]) : 0;
                                    string img = item["image"]?.ToString();
                                    Discount newitem = new Discount()
                                    {
                                        id = id,
                                        discount_code = item["discount_code"]?.ToString(),
                                        expire_date = item["expire_date"]?.ToString(),
                                        price = (int)item["price"],
                                        text = item["memo"]?.ToString(),
                                        payment_type = (int)item["payment_type"],
                                        ImageSource = new DataUrlImageSource(img),
                                        image = $"https://api.example/image/DiscountImage?dis_m_id={id}",
                                        status = status
                                    };

                                    list.Add(newitem);
                                }
                                this.discountList = list;
                                // Example: status 0 and not expired goes to Discounts; status 2
                                // and not expired goes only to UsedDiscounts; expired with status
                                // 0 goes only to EpiredDiscounts; expired with status 2 appears in
                                // both UsedDiscounts and EpiredDiscounts. isEpired is not set
                                // here; it comes from the Discount model.
                                this.Discounts = new ObservableCollection<Discount>(list.Where(c => c.status == 0 && c.isEpired == false));
                                this.UsedDiscounts = new ObservableCollection<Discount>(list.Where(c => c.status > 0));
                                this.EpiredDiscounts = new ObservableCollection<Discount>(list.Where(c => c.isEpired == true));
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Error", result.message);
                        }

                    }
                    else
                    {
                        // A null result gets a generic message instead of a server message.
                        await DisplayAlertAsync("Error", "System Error");
                    }
                }
            }
            catch (Exception err)
            {
                await ErrorNotice.Notice(this.DialogService, "Error", err.Message, this.NavigationService);
            }
        }
    }
}
