/*
 * A shorter recipient form that collects only name, account, bank and relation and submits them as
 * a RecipientUser through DataService with the login token. The constructor fills the bank picker
 * from AppData.Banks and the relation picker from five localized strings, and preselects the
 * second one. Add refuses to submit without a relation. Otherwise the reply is handled by code:
 * "0000" navigates back, other codes show the server message, a null reply shows a generic message
 * and an exception shows its message.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelveVel.ViewModels
{
    public class AddRecipientPageViewModel : ViewModelBase
    {
        private string recipientName;
        private string bankAccount;
        private string bankNameItem;
        private string resonItem;
        private ObservableCollection<string> bankList;
        private ObservableCollection<string> resonList;

        /// <summary>
        /// The label is looked up once at construction; a later language change shows up only if
        /// Text121 is set again.
        /// </summary>
        private string text121 = Language.GetString("121");


        public string RecipientName { get => recipientName; set => SetProperty(ref recipientName, value); }
        public string BankAccount { get => bankAccount; set => SetProperty(ref bankAccount, value); }
        public string BankNameItem { get => bankNameItem; set => SetProperty(ref bankNameItem, value); }
        public string ResonItem { get => resonItem; set => SetProperty(ref resonItem, value); }
        public ObservableCollection<string> BankList { get => bankList; set => SetProperty(ref bankList, value); }
        public ObservableCollection<string> ResonList { get => resonList; set => SetProperty(ref resonList, value); }



        public string Text121 { get => text121; set => SetProperty(ref text121, value); }

        public DelegateCommand AddCommand { get; }

        public AddRecipientPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.AddCommand = new DelegateCommand(Add);

            // The constructor copies the items of AppData.Banks, so later changes to that list do
            // not reach this picker.
            BankList = new ObservableCollection<string>(AppData.Banks);
            var list = new List<string>();
            list.Add(Language.GetString("122"));
            list.Add(Language.GetString("123"));
            list.Add(Language.GetString("124"));
            list.Add(Language.GetString("125"));
            list.Add(Language.GetString("126"));
            ResonList = new ObservableCollection<string>(list.ToArray());
            // The default selection is the second list entry, so the emptiness check in Add fires
            // only if the binding clears it.
            this.ResonItem = Language.GetString("123");
        }


        private async void Add()
        {
            // Only the relation is checked here; name, account and bank may go out empty or null.
            if (string.IsNullOrEmpty(this.ResonItem))
            {
                await this.DisplayAlertAsync(Language.Warning, "Silahkan untuk pilih hubungan dengan nama penerima");
                return;
            }

            // Phone, address, ID and payment type are left unset here, unlike the fuller recipient
            // form.
            var recipient = new RecipientUser
            {
                BankName = bankNameItem,
                RecipientName = this.RecipientName,
                BankAccount = this.BankAccount,
                login_token = AppData.LoginToken,
                ResonItem = this.ResonItem,
            };

            try
            {
                // The alerts are awaited inside this block, so the loading overlay stays up until
                // they are dismissed.
                using (UserDialogs.Instance.Loading("新增中...."))
                {
                    var dataService = new DataService();
                    var result = await dataService.AddRecipientAsync(recipient);
                    if (result != null)
                    {
                        // "0000" is the only success code; on success the page pops back with no
                        // confirmation message.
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
                        // A null reply gets a fixed generic message because there is no server
                        // message to show.
                        await this.DialogService.DisplayAlertAsync("錯誤", "系統異常", "確認");
                    }
                }
            }
            catch (Exception ex)
            {
                // Add is async void, so this catch is what keeps request failures from escaping
                // the command.
                await this.DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }
    }
}
