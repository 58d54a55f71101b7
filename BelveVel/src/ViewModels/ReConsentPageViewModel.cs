/*
 * Backs a page that shows an agreement web page and lets the user accept or decline it. The
 * constructor builds the page URL from AppData.ReConsentUrl with the current language as the leng
 * query value, wires both commands and sets the title text. Declining goes back to the login page.
 * Agreeing sends the stored login token to DataService.ReConsentAsync and returns to login only
 * when the reply code is "0000".
 */
using System;
using System.Text;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using Acr.UserDialogs;
using BelveVel.Service;
using Newtonsoft.Json.Linq;


namespace BelveVel.ViewModels
{
    public class ReConsentPageViewModel : ViewModelBase
    {
        #region 變數區
        private string url;
        private string viewTitle;
        private string cancel;
        private string agree;

        #region 語系 
        string text46 = Language.GetString("46");
        string text136 = Language.GetString("136");

        #endregion

        #endregion

        #region 建構子
        public ReConsentPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Perjanjian";
            Url = AppData.ReConsentUrl + "?leng=" + AppData.Language.ToString();
            CancelCommand = new DelegateCommand(OnCancelCommandExecuted);
            AgreeCommand = new DelegateCommand(OnAgreeCommandExecuted);
            BindLang();
        }
		#endregion


		public string Url
		{
			get { return url; }
			set { SetProperty(ref url, value); }
		}

        public string ViewTitle
        {
            get { return viewTitle; }
            set { SetProperty(ref viewTitle, value); }
        }

		public string Cancel
		{
			get { return cancel; }
			set { SetProperty(ref cancel, value); }
		}

		public string Agree
		{
			get { return agree; }
            set { SetProperty(ref agree, value); }
        }

        public string Text46 { get { return text46; } set { SetProperty(ref text46, value); } }
        public string Text136 { get { return text136; } set { SetProperty(ref text136, value); } }




        #region 指令
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand AgreeCommand { get; }
        #endregion

        #region 方法
        /// <summary>
		/// 綁語系
		/// </summary>
        void BindLang()
        { 
            // Called once from the constructor. It writes the backing field rather than the
            // ViewTitle property, using the same language key as text136.
            viewTitle = Language.GetString("136");

        }

        private async void OnCancelCommandExecuted()
        {
            // The leading slash makes this an absolute Prism navigation, so the login page
            // replaces the whole navigation stack instead of being pushed onto it.
            await NavigationService.NavigateAsync("/LoginPage");
        }
		private async void OnAgreeCommandExecuted()
		{
            try
            {
				// The loading dialog is disposed when the using block ends, which hides it on
				// success, on a server error and when an exception leaves the block.
				using (UserDialogs.Instance.Loading("Loging...."))
				{
					DataService data = new DataService();

					Result result = await data.ReConsentAsync(AppData.LoginToken);

					// A code of "0000" leads back to the login page. Any other code keeps the user
					// here and shows the server's message.
					if (result.code == "0000")
					{
                        await NavigationService.NavigateAsync("/LoginPage");
					}
					else
					{
						await DisplayAlertAsync("2", result.message);
					}

				}
            
            }
            catch (Exception ex)
            {
                await DisplayAlertAsync("2", ex.Message);
            }
        }
		#endregion
	}
}
