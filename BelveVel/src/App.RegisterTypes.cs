/*
 * Builds the navigation map for the Prism application. The popup navigation and dialog services
 * are registered first, then NavigationPage, then each page under the string key that callers pass
 * to NavigateAsync. Root-namespace pages are keyed by their bare class name. Pages under
 * Views.New.Philippines, Views.New.Vietnam and Views.New.Indonesia get PHP, VND and IDR prefixed
 * keys. Pages under Views.Vietnam, Views.Indonesia and Views.Philippines reuse those prefixes and
 * add a trailing 2 where a prefixed name is already taken. Most pages find their view-model by
 * naming convention, and a few name it explicitly. Nothing here navigates; the keys only become
 * usable once this method has run.
 */
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Plugin.Popups;
using BelveVel.ViewModels;
using BelveVel.Views;
using Xamarin.Forms;
using ViewPreViewPage = BelveVel.Views.New.Vietnam.PreViewPage;
using ViewBankAccountPage = BelveVel.Views.New.Vietnam.BankAccountPage;

namespace BelveVel
{
	public partial class App : PrismApplication
	{
		/// <summary>
		/// PrismApplication calls this while setting up the DryIoc container, before any navigation
		/// happens. A key that is not registered here cannot be resolved by NavigateAsync, so every
		/// string used in a NavigateAsync call elsewhere must match a registration in this method
		/// exactly, including case.
		/// </summary>
		protected override void RegisterTypes(IContainerRegistry containerRegistry)
		{
			// The popup services from Prism.Plugin.Popups take over navigation and dialogs, so
			// popup pages such as CustomPopup can be opened by key through the same navigation
			// calls as ordinary pages.
			containerRegistry.RegisterPopupNavigationService();
			containerRegistry.RegisterPopupDialogService();
			containerRegistry.RegisterPopupNavigationService();

			// Registering NavigationPage allows navigation URIs to wrap a page in a navigation
			// stack, such as "NavigationPage/LoginPage". Without it, that segment cannot be
			// resolved.
			containerRegistry.RegisterForNavigation<NavigationPage>();

			// Pages registered without a name are keyed by their class name. For example, this
			// page is reached as "LoadingPage". No other unnamed registration may reuse a class
			// name, or the two keys would collide.
			containerRegistry.RegisterForNavigation<LoadingPage>();
			containerRegistry.RegisterForNavigation<LangPage>();
			// Only the root LoginPage is keyed LoginPage. The country login pages are
			// PHPLoginPage, VNDLoginPage, IDRLoginPage and VNDLoginPage2, so the caller selects
			// the country and variant by the key it passes.
			containerRegistry.RegisterForNavigation<LoginPage>();
			containerRegistry.RegisterForNavigation<ConsentPage>();
			containerRegistry.RegisterForNavigation<MainPage>();
			// RatePage, Rate2Page and Rate3Page are distinct classes, each registered under its
			// own class name, so the number in the key selects the class rather than a version of
			// the same page.
			containerRegistry.RegisterForNavigation<RatePage>();
			containerRegistry.RegisterForNavigation<SearchPage>();
			containerRegistry.RegisterForNavigation<SharePage>();
			containerRegistry.RegisterForNavigation<RegisterPage>();
			containerRegistry.RegisterForNavigation<SMSPage>();
			containerRegistry.RegisterForNavigation<FinishPage>();
			containerRegistry.RegisterForNavigation<OrderPage>();
			containerRegistry.RegisterForNavigation<RecipientPage>();
			containerRegistry.RegisterForNavigation<AddRecipientPage>();
			containerRegistry.RegisterForNavigation<Recipient2Page>();
			containerRegistry.RegisterForNavigation<AddRecipient2Page>();
			containerRegistry.RegisterForNavigation<Recipient3Page>();
			containerRegistry.RegisterForNavigation<AddRecipient3Page>();
			// The root PincodePage is keyed "PincodePage". Each country's PincodePage has its own
			// prefixed key, so both can be registered side by side.
			containerRegistry.RegisterForNavigation<PincodePage>();
			containerRegistry.RegisterForNavigation<ConfirmPage>();
			containerRegistry.RegisterForNavigation<WebPage>();
			containerRegistry.RegisterForNavigation<MemberPage>();
			containerRegistry.RegisterForNavigation<CustomerPage>();
			containerRegistry.RegisterForNavigation<CheckPage>();
			containerRegistry.RegisterForNavigation<MarketPage>();
			containerRegistry.RegisterForNavigation<EcpayPage>();
			containerRegistry.RegisterForNavigation<ForgetPasswordPage>();
			containerRegistry.RegisterForNavigation<CurrencyPage>();
			containerRegistry.RegisterForNavigation<CurrencyPopupPage>();
			containerRegistry.RegisterForNavigation<PasswordPage>();
			containerRegistry.RegisterForNavigation<Rate2Page>();
			containerRegistry.RegisterForNavigation<IndexPage>();
			containerRegistry.RegisterForNavigation<ReConsentPage>();
			containerRegistry.RegisterForNavigation<Currency2Page>();
			containerRegistry.RegisterForNavigation<AddRecipient4Page>();
			containerRegistry.RegisterForNavigation<Recipient4Page>();
			containerRegistry.RegisterForNavigation<ChangePhonePage>();
			containerRegistry.RegisterForNavigation<Collection3Page>();
			containerRegistry.RegisterForNavigation<PaymentType3Page>();
			// NorlaTraDatePage, Rate3Page and AddNorlaTraUserPage here are the root-namespace classes.
			// The Philippines versions with the same names are reached only through their "PHP"
			// keys.
			containerRegistry.RegisterForNavigation<NorlaTraDatePage>();          
			containerRegistry.RegisterForNavigation<Rate3Page>();              
			containerRegistry.RegisterForNavigation<AddNorlaTraUserPage>();
			// The view-model type is given explicitly here rather than found through the naming
			// convention.
			containerRegistry.RegisterForNavigation<CameraPage, CameraPageViewModel>();
			containerRegistry.RegisterForNavigation<UploadPhotoPage>();

			containerRegistry.RegisterForNavigation<SMSPage2>();
			containerRegistry.RegisterForNavigation<MessageUrlPage>();
			containerRegistry.RegisterForNavigation<MessageUrlWebPage>();
			containerRegistry.RegisterForNavigation<CustomerChatPage>();
			containerRegistry.RegisterForNavigation<SyralorWebPage>();
			containerRegistry.RegisterForNavigation<GuestChatPage>();
			containerRegistry.RegisterForNavigation<EddaPaymentModePage>();
			containerRegistry.RegisterForNavigation<EddaLinkBankAccountPage>();
			containerRegistry.RegisterForNavigation<EddaAccountSettingsPage>();
			//菲律賓
			containerRegistry.RegisterForNavigation<Views.New.Philippines.MainPage>("PHPMainPage");
			// The Philippines recipient list opens this key after copying the chosen recipient
			// onto AppData.Order.
			containerRegistry.RegisterForNavigation<Views.New.Philippines.OrderPage>("PHPOrderPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.OrderListPage>("PHPOrderListPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.RatePage>("PHPRatePage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.SharedPage>("PHPSharedPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.UserPage>("PHPUserPage");
			// The Philippines recipient list opens this key in two cases: from its add command for
			// payment types other than 4, 5 and 6, and for older recipient records that must be
			// re-entered.
			containerRegistry.RegisterForNavigation<Views.New.Philippines.AddRecipientPage>("PHPAddRecipientPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.MarketPage>("PHPMarketPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.PaymentTypePage>("PHPPaymentTypePage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.PincodePage>("PHPPincodePage");
			// With no view-model given, Prism's convention swaps Views for ViewModels in the
			// namespace and appends ViewModel, so this page binds to
			// ViewModels.New.Philippines.RecipientPageViewModel.
			containerRegistry.RegisterForNavigation<Views.New.Philippines.RecipientPage>("PHPRecipientPage");
			// Because this key does not follow the prefix-plus-class-name pattern, the key
			// PHPNorlaTraDatePage does not exist. The same holds for the rate page on the next
			// line.
			containerRegistry.RegisterForNavigation<Views.New.Philippines.NorlaTraDatePage>("PHPIRamitDatePage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.NorlaTraRatePage>("PHPIRamitRatePage");
			// The Philippines recipient list opens this key from its add command when
			// AppData.PaymentType is 4, 5 or 6.
			containerRegistry.RegisterForNavigation<Views.New.Philippines.AddNorlaTraUserPage>("PHPAddNorlaTraUserPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.PointPage>("PHPPointPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.LoginPage>("PHPLoginPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.ExchangePage>("PHPExchangePage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.OrderEditPage>("PHPOrderEditPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.RegisterPage>("PHPRegisterPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.SMSPage>("PHPSMSPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.BarcodePage>("PHPBarcodePage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.DiscountPage>("PHPDiscountPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.PreViewPage>("PHPPreViewPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.MessagesPage>("PHPMessagesPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.GiftPage>("PHPGiftPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.UpdateUserPage>("PHPUpdateUserPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.WebPage>("PHPWebPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.ShareFBPage>("PHPShareFBPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.BankAccountPage>("PHPBankAccountPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.ScanPage>("PHPScanPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.ScanPreviewPage>("PHPScanPreviewPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.Register2Page>("PHPRegister2Page");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.ForgetPasswordPage>("PHPForgetPasswordPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.PaymentTypeForRecipientPage>("PHPPaymentTypeForRecipientPage");
			containerRegistry.RegisterForNavigation<Views.New.Philippines.ShareInfoPage>("PHPShareInfoPage");

			//越南
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.MainPage>("VNDMainPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.OrderPage>("VNDOrderPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.OrderListPage>("VNDOrderListPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.RatePage>("VNDRatePage");
			// The view-model is paired explicitly because the page is named SharedPage but its
			// view-model is SharePageViewModel. The naming convention would look for
			// SharedPageViewModel instead, so removing the second type argument would leave this
			// page without this view-model.
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.SharedPage, ViewModels.New.Vietnam.SharePageViewModel>("VNDSharedPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.UserPage>("VNDUserPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.AddRecipientPage>("VNDAddRecipientPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.MarketPage>("VNDMarketPage");
            containerRegistry.RegisterForNavigation<Views.New.Vietnam.PaymentTypePage>("VNDPaymentTypePage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.PincodePage>("VNDPincodePage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.RecipientPage>("VNDRecipientPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.PointPage>("VNDPointPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.LoginPage>("VNDLoginPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.ExchangePage>("VNDExchangePage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.RegisterPage>("VNDRegisterPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.SMSPage>("VNDSMSPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.BarcodePage>("VNDBarcodePage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.DiscountPage>("VNDDiscountPage");
			// The ViewPreViewPage alias resolves to Views.New.Vietnam.PreViewPage, not
			// BelveVel.Views.PreViewPage. If the alias at the top of the file is changed, this key
			// changes which class it opens.
			containerRegistry.RegisterForNavigation<ViewPreViewPage>("VNDPreViewPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.GiftPage>("VNDGiftPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.MessagesPage>("VNDMessagesPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.GiftPage>("VNDGiftPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.UpdateUserPage>("VNDUpdateUserPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.WebPage>("VNDWebPage");
			// The ViewBankAccountPage alias resolves to Views.New.Vietnam.BankAccountPage, so this
			// key opens the Vietnam bank account page.
			containerRegistry.RegisterForNavigation<ViewBankAccountPage>("VNDBankAccountPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.ShareFBPage>("VNDShareFBPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.QRCodePage>("VNDQRCodePage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.ShowBankAccountPage>("VNDShowBankAccountPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.ScanPage>("VNDScanPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.ScanPreviewPage>("VNDScanPreviewPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.Register2Page>("VNDRegister2Page");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.ForgetPasswordPage>("VNDForgetPasswordPage");
			containerRegistry.RegisterForNavigation<Views.New.Vietnam.PaymentTypeForRecipientPage>("VNDPaymentTypeForRecipientPage");
            containerRegistry.RegisterForNavigation<Views.New.Vietnam.ShareInfoPage>("VNDShareInfoPage");

			//印尼
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.MainPage>("IDRMainPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.OrderPage>("IDROrderPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.OrderListPage>("IDROrderListPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.RatePage>("IDRRatePage");
			// This is paired explicitly for the same reason as the Vietnam entry: SharedPage and
			// SharePageViewModel do not match by name, so the convention would not connect them.
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.SharedPage, ViewModels.New.Indonesia.SharePageViewModel>("IDRSharedPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.UserPage>("IDRUserPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.AddRecipientPage>("IDRAddRecipientPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.MarketPage>("IDRMarketPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.PincodePage>("IDRPincodePage");
			// Without an explicit view-model, this page binds by convention to
			// ViewModels.New.Indonesia.RecipientPageViewModel, which reloads recipients on every
			// visit.
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.RecipientPage>("IDRRecipientPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.PointPage>("IDRPointPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.LoginPage>("IDRLoginPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.ExchangePage>("IDRExchangePage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.RegisterPage>("IDRRegisterPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.PreViewPage>("IDRPreViewPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.SMSPage>("IDRSMSPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.BarcodePage>("IDRBarcodePage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.DiscountPage>("IDRDiscountPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.MessagesPage>("IDRMessagesPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.GiftPage>("IDRGiftPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.UpdateUserPage, ViewModels.New.Indonesia.SMSPageViewModel>("IDRUpdateUserPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.WebPage>("IDRWebPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.BankAccountPage>("IDRBankAccountPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.ShareFBPage>("IDRShareFBPage");
			// Main2Page, ExchangePrePage and LoginTempPage are registered only in the Indonesia
			// group. No PHP or VND key opens an equivalent page.
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.Main2Page>("IDRMain2Page");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.ScanPage>("IDRScanPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.ScanPreviewPage>("IDRScanPreviewPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.Register2Page>("IDRRegister2Page");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.ForgetPasswordPage>("IDRForgetPasswordPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.ExchangePrePage>("IDRExchangePrePage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.ShareInfoPage>("IDRShareInfoPage");
			containerRegistry.RegisterForNavigation<Views.New.Indonesia.LoginTempPage>("IDRLoginTempPage");

            // This key is the name a caller passes to open this popup through the popup navigation
            // service registered at the start of this method.
            containerRegistry.RegisterForNavigation<CustomPopup>("CustomPopup");



			//vietnamexchange
			containerRegistry.RegisterForNavigation<Views.Vietnam.ExchangePage>("VNDExchangePage2");
			containerRegistry.RegisterForNavigation<Views.Vietnam.ScanARCPage>("VNDScanARCPage");
			containerRegistry.RegisterForNavigation<Views.Vietnam.ARCScanPreviewPage>("VNDARCScanPreviewPage");
			containerRegistry.RegisterForNavigation<Views.Vietnam.RegisterPage>("VNDRegisterPage2");
			containerRegistry.RegisterForNavigation<Views.Vietnam.LoginPage>("VNDLoginPage2");
			// This camera page is separate from the root CameraPage. The root page binds
			// CameraPageViewModel explicitly, while this one relies on the convention and looks
			// for its view-model under ViewModels.Vietnam.
			containerRegistry.RegisterForNavigation<Views.Vietnam.CameraPage>("VNDCameraPage");
			containerRegistry.RegisterForNavigation<Views.Vietnam.CameraSelfiePage>("VNDCameraSelfiePage");
			containerRegistry.RegisterForNavigation<Views.Vietnam.CameraPreviewPage>("VNDCameraPreviewPage");
			containerRegistry.RegisterForNavigation<Views.Vietnam.RegisterInputPage>("VNDRegisterInputPage");
			containerRegistry.RegisterForNavigation<Views.Vietnam.SMSPage>("VNDSMSPage2");
			// The iOS camera and preview pages have their own keys next to the general ones. Which
			// of the two gets opened is decided by the caller, not here.
			containerRegistry.RegisterForNavigation<Views.Vietnam.CameraIOSPage>("VNDCameraIOSPage");
			containerRegistry.RegisterForNavigation<Views.Vietnam.CameraPreviewIOSPage>("VNDCameraPreviewIOSPage");


			//Indonesiaexchange
			containerRegistry.RegisterForNavigation<Views.Indonesia.ScanARCPage>("IDRScanARCPage");
			containerRegistry.RegisterForNavigation<Views.Indonesia.CameraPage>("IDRCameraPage");
			containerRegistry.RegisterForNavigation<Views.Indonesia.CameraPreviewPage>("IDRCameraPreviewPage");
			containerRegistry.RegisterForNavigation<Views.Indonesia.RegisterPage>("IDRRegisterPage2");
			containerRegistry.RegisterForNavigation<Views.Indonesia.RegisterInputPage>("IDRRegisterInputPage");
			containerRegistry.RegisterForNavigation<Views.Indonesia.SMSPage>("IDRSMSPage2");
			containerRegistry.RegisterForNavigation<Views.Indonesia.CameraIOSPage>("IDRCameraIOSPage");
			containerRegistry.RegisterForNavigation<Views.Indonesia.CameraPreviewIOSPage>("IDRCameraPreviewIOSPage");
			containerRegistry.RegisterForNavigation<Views.Indonesia.ScanPassportPage>("IDRScanPassportPage");
			containerRegistry.RegisterForNavigation<Views.Indonesia.PreRegisterPage>("IDRPreRegisterPage");

			//Philippinesexchange
			containerRegistry.RegisterForNavigation<Views.Philippines.ScanARCPage>("PHPScanARCPage");
			containerRegistry.RegisterForNavigation<Views.Philippines.CameraPage>("PHPCameraPage");
			containerRegistry.RegisterForNavigation<Views.Philippines.CameraPreviewPage>("PHPCameraPreviewPage");
			// PHPRegisterPage2 opens Views.Philippines.RegisterPage, while the earlier
			// PHPRegister2Page key opens Views.New.Philippines.Register2Page. The two keys differ
			// only in where the 2 sits, so a typo reaches a different page.
			containerRegistry.RegisterForNavigation<Views.Philippines.RegisterPage>("PHPRegisterPage2");
			containerRegistry.RegisterForNavigation<Views.Philippines.RegisterInputPage>("PHPRegisterInputPage");
			containerRegistry.RegisterForNavigation<Views.Philippines.SMSPage>("PHPSMSPage2");
			containerRegistry.RegisterForNavigation<Views.Philippines.CameraIOSPage>("PHPCameraIOSPage");
			containerRegistry.RegisterForNavigation<Views.Philippines.CameraPreviewIOSPage>("PHPCameraPreviewIOSPage");
		}
	}
}
