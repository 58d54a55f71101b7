/*
 * Shows a bilingual power-of-attorney text for the order passed in on navigation and takes the
 * user's signature before continuing. OnNavigatingTo builds Content1 from that order and from
 * member data in AppData. Agree reads the signature through the SignatureFromStream delegate. If
 * AppData.Order has no order number yet, Agree creates the order through DataService and stores
 * the returned pin code and number. It then resets navigation to MarketPage. Destroy drops the
 * signature delegate.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Plugin.Popups;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using SignaturePad.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    public class ConfirmPageViewModel : ViewModelBase
    {

		/// <summary>
		/// This is set from the navigation parameter and used only to build the text; the order
		/// that gets created on agree is AppData.Order.
		/// </summary>
		private Order order { get; set; }

		/// <summary>
		/// Stops a second tap from starting another signature read or order creation while one is
		/// still running.
		/// </summary>
		private bool isAgreeing;

		private string content1;
		private string content2;
		private string content3;
		private string content4;
		private string content5;
		private string content6;
		private string viewTitle;
		private string cancel;
		private string agree;

		public string Content1 { get => content1; set => SetProperty(ref content1, value); }
		public string Content2 { get => content2; set => SetProperty(ref content2, value); }
		public string Content3 { get => content3; set => SetProperty(ref content3, value); }
		public string Content4 { get => content4; set => SetProperty(ref content4, value); }
		public string Content5 { get => content5; set => SetProperty(ref content5, value); }
		public string Content6 { get => content6; set => SetProperty(ref content6, value); }
		public string ViewTitle { get => viewTitle; set => SetProperty(ref viewTitle, value); }
		public string Cancel { get => cancel; set => SetProperty(ref cancel, value); }
		public string Agree { get => agree; set => SetProperty(ref agree, value); }

		private string text21 = Language.GetString("21");
		public string Text21 { get => text21; set => SetProperty(ref text21, value); }

		private string text146 = Language.GetString("146");
		public string Text146 { get => text146; set => SetProperty(ref text146, value); }

		public DelegateCommand CancelCommand { get; }
        public DelegateCommand AgreeCommand { get; }
        public SignaturePadView signaturePadView { get; set; }
		/// <summary>
		/// Assigned from outside; Agree awaits it for the signature bytes, and a null result stops
		/// the flow with an alert.
		/// </summary>
		public Func<Task<byte[]>> SignatureFromStream { get; set; }


		public ConfirmPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
			: base(navigationService, dialogService)
		{
			this.Title = Language.GetString("17");

			this.CancelCommand = new DelegateCommand(OnCancelCommandExecuted);
			this.AgreeCommand = new DelegateCommand(OnAgreeCommandExecuted);
			BindLang();
		}

        private void BindLang()
        {
			this.Cancel = Language.GetString("18");
			this.Agree = Language.GetString("19");
			// ViewTitle and Agree both use key "19".
			this.ViewTitle = Language.GetString("19");
		}

		private async void OnCancelCommandExecuted()
		{
			await NavigationService.GoBackAsync();
		}

		private async void OnAgreeCommandExecuted()
		{
			// The flag is set before the first await, so a repeated command that arrives while the
			// first is suspended returns here.
			if (isAgreeing)
				return;
			// With no AppData.Order the tap does nothing, and no alert is shown.
			if (AppData.Order != null)
			{
				isAgreeing = true;
				try
				{
					// If the delegate was never assigned, invoking it throws and the catch shows
					// the exception message.
					var signatureBytes = await SignatureFromStream();
					if (signatureBytes == null)
					{
						await this.DisplayAlertAsync("1", "20");
						// The finally block below still clears isAgreeing on this early return.
						return;
					}
					// An order that already has a number skips creation, so agreeing again does
					// not create a second order.
					if (string.IsNullOrEmpty(AppData.Order.OrderNo))
					{
						using (UserDialogs.Instance.Loading("產生訂單中...."))
						{
							var dataService = new DataService();
							var result = await dataService.CreateOrderAsync(AppData.Order);
							if (result != null)
							{
								if (result.code == "0000")
								{
									// data is read as "pincode;orderNo"; for example, "1234;A001"
									// gives PinCode "1234" and OrderNo "A001". A value without ';'
									// makes the [1] index throw, which lands in the catch.
									var value = result.data.ToString();
									var pincode = value.Split(';')[0];
									var orderNo = value.Split(';')[1];

									AppData.Order.PinCode = pincode;
									AppData.Order.OrderNo = orderNo;

									// The leading "/" makes Prism reset the navigation stack, so
									// MarketPage becomes the new root and going back does not
									// return here.
									await this.NavigationService.NavigateAsync("/NavigationPage/MarketPage");
								}
								else
								{
									await this.DialogService.DisplayAlertAsync(Language.Warning, result.message, "Ok");
								}
							}
							else
							{
								await this.DialogService.DisplayAlertAsync(Language.Warning, "ERROR", Language.Ok);
							}
						}
					}
					else
					{
						await this.NavigationService.NavigateAsync("/NavigationPage/MarketPage");
					}
				}
				catch (Exception ex)
				{
					await this.DialogService.DisplayAlertAsync(Language.Warning, ex.Message, "Ok");
				}
				finally
				{
					// This runs on every exit path, failures included, so the user can tap again.
					isAgreeing = false;
				}
			}
		}

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
			// Without an "Order" parameter, Content1 stays unset.
			if (parameters["Order"] != null)
			{
				// Only the year is captured here; month and day are read from DateTime.Now again
				// when the date line is built.
				var year = DateTime.Now.Year;

				this.order = (Order)parameters["Order"];
				Content1 = "外籍勞工薪資結匯多次申報委託書";
				Content1 += "\nPower of Attorney for Foreign Workers on Declaration of Foreign Exchange Settlement Related to Salaries";
				Content1 += $"\n委託人 {AppData.MemberName} 為合法入境工作領有額外僑居留證外籍勞工，因無法至指定銀行辦理結匯，兹委託 範例股份有限公司 (請擇一勾選填寫)" +
					$"{AppData.MemberName} , hereinafter as the consignor, is a legitimate foreign worker immigrated into Taiwan bearing the valid Alien Resident Certificate(ARC).I am not available to settle the foreign exchange remittance at an authorized bank personally, therby appoint the 範例股份有限公司 on my  behalf to deal to foreign exchange settlement related to my salaries through the authorized bank. (Please check the proper item and fill in the necessary information)";
				Content1 += $"\n[ V ] 代為經由指定銀行將委託人之薪資結匯匯至委託人指定之國外帳戶 (名稱 BRI，帳號 000000000000000、名稱 BNI，帳號 {order.BankAccount})後，再交付受款人。The fund must be remitted to the consignor’s appointed foreign account(BRI, Account 000000000000000; BNI, Account {order.BankAccount}) and deliver to my appointed recipients afterward.";
				Content1 += "\n代理經由指定銀行將委託人之薪資結匯匯至受款人。The Remittance must be delivered directly to the date of my appointed recipients";
				Content1 += $"\n";
				Content1 += $"\n受款人/Recipient : {order.RecipientName}";
				Content1 += $"\n受款行/Recipient’s Bank : {order.BankName}";
				Content1 += $"\n受款人帳號/Recipient’s Account No : {order.BankAccount}";
				Content1 += $"\n委託人/Consignor : {AppData.MemberName}";
				Content1 += $"\n國籍/Nationality : {AppData.CountryName}";
				Content1 += $"\n在臺聯絡電話/Telephone : {AppData.Phone}";
				Content1 += $"\n委託結匯金額/Amount remitted : {order.Amount}";
				Content1 += $"\n外僑居留證號碼/Alien Resident Certificate No : {AppData.ARC}";
				Content1 += $"\n外僑居留證有效期限/Date of Expiry : {AppData.ARC_Exprie}";
				Content1 += $"\n";

				Content1 += $"\n";
				Content1 += $"\n連絡電話/Telephone : {AppData.Phone}";
				Content1 += $"\n受款方式/Settlement :銀行帳戶 (Bank Account)";
				Content1 += $"\n";
				Content1 += $"\n受託人/Consignee : 範例股份有限公司";
				Content1 += $"\n統一編號/Uniform No : 00000000";
				Content1 += $"\n聯絡電話/Telephone : (02)0000-0000";
				Content1 += $"\n地址/Address : 台北市範例區範例街１號";
				Content1 += $"\n";
				Content1 += $"\n委託人Consignor : _____________________________________(簽章Signature)";
				Content1 += $"\n受託人Consignee : _____範例股份有限公司________________(簽章Signature)";
				// The Gregorian year minus 1911 gives the year for the 中華民國 date. Month and day
				// are zero-padded, so 3 becomes "03".
				Content1 += $"\n中華民國 年   月   日   Date(YY/MM/DD) : {year - 1911}/{DateTime.Now.Month.ToString("00")}/{DateTime.Now.Day.ToString("00")}";
			}
		}

        public override void Destroy()
        {
			base.Destroy();

			// Dropping the delegate releases whatever it captures once the page is destroyed.
			this.SignatureFromStream = null;;
		}
    }
}
