/*
 * Changes a member's registered phone number. The view binds ARC, password, old phone and new
 * phone, and Change checks them in that order, stopping with an alert at the first empty one.
 * Valid input goes to Data3Service along with the device ID and language from AppData. A "0000"
 * reply shows a notice, sets AppData.ChangePhone to 1 and navigates to SMSPage. Other replies and
 * exceptions show an alert and keep the page.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;

namespace BelveVel.ViewModels
{
    public class ChangePhonePageViewModel : ViewModelBase
    {
		/// <summary>
		/// These label strings are looked up once, when the view model is created.
		/// </summary>
		private string text18 = Language.GetString("18");
		public string Text18 { get => text18; set => SetProperty(ref text18, value); }

		private string text1 = Language.GetString("ARC");              // ARC 外籍人士居留證號碼
		private string text2 = Language.GetString("密碼");         //密碼
		private string text3 = Language.GetString("舊電話號碼");     // 舊電話號碼
		private string text4 = Language.GetString("新電話號碼");
		private string text5 = Language.GetString("輸入");

		public string Text1 { get => text1; set => SetProperty(ref text1, value); }
		public string Text2 { get => text2; set => SetProperty(ref text2, value); }
		public string Text3 { get => text3; set => SetProperty(ref text3, value); }
		public string Text4 { get => text4; set => SetProperty(ref text4, value); }
		public string Text5 { get => text5; set => SetProperty(ref text5, value); }

		private string phone1;
		private string phone2;
		private string arc;
		private string password;

		public string Phone1 { get => phone1; set => SetProperty(ref phone1, value); }
		public string Phone2 { get => phone2; set => SetProperty(ref phone2, value); }
		public string ARC { get => arc; set => SetProperty(ref arc, value); }
		public string Password { get => password; set => SetProperty(ref password, value); }

		public DelegateCommand ChangeCommand { get; }
		public DelegateCommand CancelCommand { get; }

		public ChangePhonePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
			: base(navigationService, dialogService)
		{
			this.CancelCommand = new DelegateCommand(Cancel);
			this.ChangeCommand = new DelegateCommand(Change);
		}

		private async void Change()
		{
			try
			{
				// The checks run in field order; for example, with ARC filled and Password empty,
				// only the password prompt appears and no request is sent.
				if (string.IsNullOrEmpty(ARC))
				{
					await this.DisplayAlertAsync("1", "請輸入居留證");
					return;
				}
				if (string.IsNullOrEmpty(Password))
				{
					await this.DisplayAlertAsync("1", "請輸入密碼");
					return;
				}
				if (string.IsNullOrEmpty(Phone1))
				{
					await this.DisplayAlertAsync("1", "請輸入舊門號");
					return;
				}
				if (string.IsNullOrEmpty(Phone2))
				{
					await this.DisplayAlertAsync("1", "請輸入新門號");
					return;
				}

				using (UserDialogs.Instance.Loading("Check...."))
				{
					var dataService = new Data3Service();
					// The backing field arc is passed here, and it holds the same value as the ARC
					// property.
					var result = await dataService.ChangePhoneAsync(this.arc,
						this.Password, this.Phone1, this.Phone2, AppData.DeviceID, AppData.Language);
					if (result != null)
					{
						if (result.code == "0000")
						{
							await this.DisplayAlertAsync("1", "139");
							// The flag is set before navigating, so it is already in place when
							// SMSPage is reached.
							AppData.ChangePhone = 1;

							await NavigationService.NavigateAsync("SMSPage");
						}
						else
						{
							// Non-success codes show the server's own message.
							await this.DisplayAlertAsync("2", result.message);
						}
					}
					else
					{
						await this.DisplayAlertAsync("2", "System Error");
					}
				}
			}
			catch (Exception ex)
			{
				// The try also wraps the validation alerts, so an exception from any step ends
				// here as an alert.
				await this.DisplayAlertAsync("2", ex.Message);
			}
		}

		private async void Cancel()
		{
			await NavigationService.GoBackAsync();
		}
	}
}
