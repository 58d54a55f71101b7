/*
 * Collects a recipient's bank details, phone, address and ID through bound properties and submits
 * them as a RecipientUser through DataService. The constructor fills the bank picker from
 * AppData.Banks and the relation picker from five localized strings, and preselects the second
 * one. Add sends the form together with the login token and payment type from AppData. A "0000"
 * code pops this page; any other outcome shows an alert and leaves the page open.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelveVel.ViewModels
{
    public class AddRecipient4PageViewModel : ViewModelBase
    {

		private string recipientName;
		private bool label1;
		private string recipientId;
		private string recipientPhone;
		private string bankName;
		private string bankNameItem;
		private string bankAccount;
		private string address;
		private ObservableCollection<string> bankList;
		private ObservableCollection<string> resonList;
		private string resonItem;

		private Order order { get; set; }
		public string RecipientName { get => recipientName; set => SetProperty(ref recipientName, value); }
		public bool Label1 { get => label1; set => SetProperty(ref label1, value); }
		public string RecipientId { get => recipientId; set => SetProperty(ref recipientId, value); }
		public string RecipientPhone { get => recipientPhone; set => SetProperty(ref recipientPhone, value); }
		public string BankName { get => bankName; set => SetProperty(ref bankName, value); }
		/// <summary>
		/// BankNameItem is the picker selection, and it is what Add sends as the bank name;
		/// BankName is bound separately and Add never reads it.
		/// </summary>
		public string BankNameItem { get => bankNameItem; set => SetProperty(ref bankNameItem, value); }
		public string BankAccount { get => bankAccount; set => SetProperty(ref bankAccount, value); }
		public string Address { get => address; set => SetProperty(ref address, value); }
		public ObservableCollection<string> BankList { get => bankList; set => SetProperty(ref bankList, value); }
		public ObservableCollection<string> ResonList { get => resonList; set => SetProperty(ref resonList, value); }

		private string text121 = Language.GetString("121");
		public string Text121 { get => text121; set => SetProperty(ref text121, value); }
		/// <summary>
		/// ResonItem holds the chosen entry of ResonList and is sent as the recipient relation.
		/// </summary>
		public string ResonItem { get => resonItem; set => SetProperty(ref resonItem, value); }

		public DelegateCommand AddCommand { get; }

		public AddRecipient4PageViewModel(INavigationService navigationService, IPageDialogService dialogService)
			: base(navigationService, dialogService)
		{

			this.Title = "Pilih Rekening Bank";
			this.AddCommand = new DelegateCommand(Add);

			// The constructor copies the items of AppData.Banks here, so later changes to that
			// list do not reach this picker.
			BankList = new ObservableCollection<string>(AppData.Banks);
			this.Label1 = true;

			var list = new List<string>();
			list.Add(Language.GetString("122"));
			list.Add(Language.GetString("123"));
			list.Add(Language.GetString("124"));
			list.Add(Language.GetString("125"));
			list.Add(Language.GetString("126"));
			ResonList = new ObservableCollection<string>(list.ToArray());
			// Preselects the same string as the second list entry, so the picker starts on that
			// item rather than empty.
			this.ResonItem = Language.GetString("123");
		}

		private async void Add()
		{
			// Every field is sent exactly as bound, with no emptiness checks before the request.
			var recipient = new RecipientUser
			{
				BankName = bankNameItem,
				RecipientName = this.RecipientName,
				PaymentType = AppData.PaymentType,
				BankAccount = this.BankAccount,
				login_token = AppData.LoginToken,
				ResonItem = this.ResonItem,
				Address = this.Address,
				Phone = this.RecipientPhone,
				RecipientID = this.RecipientId,
			};

			try
			{
				// The alerts below are awaited inside this block, so the loading overlay is
				// disposed only after they are dismissed.
				using (UserDialogs.Instance.Loading("新增中...."))
				{
					var dataService = new DataService();
					var result = await dataService.AddRecipientAsync(recipient);
					if (result != null)
					{
						// "0000" is the only code treated as success, and on success the page pops
						// back without any confirmation message.
						if (result.code == "0000")
						{
							await NavigationService.GoBackAsync();
						}
						else
						{
							await this.DialogService.DisplayAlertAsync("錯誤", result.message, "確認");
						}
					}
					else
					{
						// A null result means there was no usable response, so a fixed generic
						// message is shown instead of a server one.
						await this.DialogService.DisplayAlertAsync("錯誤", "系統異常", "確認");
					}
				}
			}
			catch (Exception ex)
			{
				// Add is async void, so this catch is what keeps a failed request from escaping
				// the command as an unhandled exception.
				await this.DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
			}
		}
	}
}
