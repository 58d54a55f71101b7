/*
 * Holds the app's shared state as static members of one class, reached by every page without an
 * instance. There are two kinds of state. Plain static fields and auto-properties live only in
 * memory and are lost when the process ends. The other properties route their get and set through
 * GetString, GetInt, GetDateTime and SetValue, which read and write Xamarin.Forms
 * Application.Current.Properties and save it, so those values are reloaded on the next launch.
 * SaveObject and LoadObject use the same store for whole objects kept as JSON strings, and the
 * class also holds fixed endpoint addresses and navigation route strings.
 */
using Newtonsoft.Json;
using Prism.Events;
using BelveVel.Views;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.Models
{
    /// <summary>
    /// Every member is static, so all callers read and write one shared copy of each value.
    /// </summary>
    public class AppData
    {
        #region Static Data
        /// <summary>
        /// 顯示新的付款方式1, 1:不顯示 2:顯示 3:顯示且套用Ios Review 1.1 及 1.2
        /// </summary>
        public static int ShowPayment1 { get; set; }
        /// <summary>
        /// 顯示新的付款方式2, 1:不顯示 2:顯示 3:顯示且套用Ios Review 1.1 及 1.2
        /// </summary>
        public static int ShowPayment2 { get; set; }

        /// <summary>
        /// 顯示新的付款方式3, 1:不顯示 2:顯示 3:顯示且套用Ios Review 1.1 及 1.2
        /// </summary>
        public static int ShowPayment3 { get; set; }
        /// <summary>
        /// 顯示新的付款方式4, 1:不顯示 2:顯示 3:顯示且套用Ios Review 1.1 及 1.2
        /// </summary>
        public static int ShowPayment4 { get; set; }
        /// <summary>
        /// 顯示新的付款方式5, 1:不顯示 2:顯示 3:顯示且套用Ios Review 1.1 及 1.2
        /// </summary>
        public static int ShowPayment5 { get; set; }
        /// <summary>
        /// 顯示新的付款方式6, 1:不顯示 2:顯示 3:顯示且套用Ios Review 1.1 及 1.2
        /// </summary>
        public static int ShowPayment6 { get; set; }
        /// <summary>
        /// 顯示新的付款方式7, 1:不顯示 2:顯示 3:顯示且套用Ios Review 1.1 及 1.2
        /// </summary>
        public static int ShowPayment7 { get; set; }
        /// <summary>
        /// 可使用InstallReferrer
        /// </summary>
        public static bool CanInstallReferrer { get; set; }
        /// <summary>
        /// 裝置螢幕方向
        /// </summary>
        public static CustomScreenOrientation Orientation { set; get; }

        /// <summary>
        /// 泰國銀行清單
        /// </summary>
        public static List<string> Banks { get; set; }

        /// <summary>
        /// 最新消息的Banners
        /// </summary>
        public static List<Banner> Banners { get; set; }

        /// <summary>
        /// Api的版本
        /// </summary>
        public static string Version = "201905271600";

        /// <summary>
        /// 系統版本
        /// </summary>
        public static int AppType = 0;

        /// <summary>
        /// Sub Version
        /// </summary>
        public static int subVersion = 0;

        /// <summary>
        /// 每張訂單的最大預估金額
        /// </summary>
        public static int MaxAmountByOrder { get; set; }

        /// <summary>
        /// 會員名稱
        /// </summary>
        public static string MemberName { get; set; }

        /// <summary>
        /// 電話號碼
        /// </summary>
        public static string Phone { get; set; }

        /// <summary>
        /// ARC到期日
        /// </summary>
        public static string ARC_Exprie { get; set; }

        /// <summary>
        /// Nullable date kept next to the string ARC_Exprie; nothing in this class converts one
        /// into the other, so a caller that changes one must set the other itself.
        /// </summary>
        public static DateTime? ARCExprie { get; set; }

        /// <summary>
        /// ARC號碼
        /// </summary>
        public static string ARC { get; set; }

        /// <summary>
        /// 會員狀態, 0:尚未註冊 1:已完成註冊 2:審核中 3:未通過 4:需更新
        /// </summary>
        public static int MemberStatus { get; set; }
        /// <summary>
        /// 是否需要更新
        /// </summary>
        public static int UpdateStatus { get; set; }
        /// <summary>
        /// 國家代碼
        /// </summary>
        public static int CountryId { get; set; }

        /// <summary>
        /// 會員類型
        /// </summary>
        public static int MemberType { get; set; }

        /// <summary>
        /// The endpoint addresses below are public static fields, not constants or readonly, so any
        /// code can reassign them at runtime and every later reader sees the new value.
        /// </summary>
        public static string ApiUrl = "https://api-group.remit-service.example/api";
        /// <summary>
        /// Initialised to the same address as ApiUrl, but it is a separate field, so reassigning
        /// one leaves the other unchanged.
        /// </summary>
        public static string ApiUrlForTawainIP = "https://api-group.remit-service.example/api";

        public static string PreRegisterApiUrl = "https://preregister-api.example/api";
        public static string PreRegisterUrl = "https://preregister.example/pre-register";

        /// <summary>
        /// Each payment-related base address is its own field and is read by name, so changing one
        /// has no effect on the others.
        /// </summary>
        public static string PaymentApiUrl = "https://payment.remit-service.example/api";
        public static string PaymentPageUrl = "https://payment.example";
        public static string PayhubUrl = "https://payment.payhub.example";
        public static string RemitappPaymentUrl = "https://payment.remitapp.example";
        public static string TransferappPaymentUrl = "https://payment.transferapp.example";
        public static string GarbeviaPaymentUrl = "https://payment.garbevia.example";
        public static string EcpayUrl = "https://api.example/ecpay.aspx";
        public static string FBShareImageUrl = "https://api-group.remit.example/api/fb/GetFBShareImage/";
        public static string IDRMessageUrl = "https://api.transferapp.example/page/message";
        public static string VNDMessageUrl = "https://api-group.remitapp.example/page/message";
        public static string PHPMessageUrl = "https://api-group.example/page/message";

        public static string OpenCVUrl = "https://api.example/api/OpenCV";

        public static string AzureConnectionString = "DefaultEndpointsProtocol=https;AccountName=<storage-account>;AccountKey=<account-key>;EndpointSuffix=core.windows.net";

        /// <summary>
        /// Https Pin
        /// </summary>
        public static string allowCert = "3082010A0282010100A56C6AE19BF69FBC1A2D73C442C17B7ACE25F93C9A4EB2A7520CEEE91C652A0196DB9F806B341BC166E2A5F9D62D54468C0D3D31A8F08D663E2AA96B63819CD0584053D9BFD26C56222DDB5D58DFAF0637EB94DB4725968776028533149ADB33BA5B49A7963143B7CC8F7C3E8ECE97BEF5A0892A98C9B8C6E5A4EF8DB9FAEAE914F2B56B1E410143B8A3FF89A6791685AF2C2BCEAEE2AAAEA01A88DCD92A2BEE91383F68146F58348E5B38CA32969D807C29F073536B450EF2009C08024CAC550079AD692129DBBB3E5668C1EB80C70C3F68F8D6263D4A354E9A834BA12F6303A5243B60F062787FAAF48E261AEAD2474E1822686D3519068E639B7C49EC9FBB0203010001";

        /// <summary>
        /// View URL
        /// </summary>
        public static string ViewURL { get; set; }
        /// <summary>
        /// View Authorization
        /// </summary>
        public static string ViewURLAuthorization { get; set; }

        /// <summary>
        /// 聯絡客服
        /// </summary>
        public static string ConsentUrl = "https://api-group.remit-service.example/Page";
        public static string ContractUrl = "https://consent-api.example/consent";
        public static string ReConsentUrl = "https://api.example/consent";

        /// <summary>
        /// From ID(Partner)
        /// </summary>
        public static string From { get; set; }

        /// <summary>
        /// 最大匯款總金額
        /// </summary>
        public static int MaxLimitPrice { get; set; }

        /// <summary>
        /// 最小匯款總金額
        /// </summary>
        public static int MinLimitPrice { get; set; }

        /// <summary>
        /// 本國的MainPage型態
        /// </summary>
        public static Type MainPageType { get; set; }

        /// <summary>
        /// 目前購買的優惠
        /// </summary>
        public static Discount Discount { get; set; }

        /// <summary>
        /// 購買的優惠代碼
        /// </summary>
        public static string MemberDiscountCode { get; set; }
        /// <summary>
        /// 購買的優惠ID
        /// </summary>
        public static int? MemberDiscountID { get; set; }
        /// <summary>
        /// 購買的優惠折扣
        /// </summary>
        public static int? MemberDiscountPrice { get; set; }
        /// <summary>
        /// 優惠使用付款類型
        /// </summary>
        public static int? MemberPaymentType { get; set; }
        /// <summary>
        /// 優惠使用付款群組
        /// </summary>
        public static int? MemberPaymentGroup { get; set; }

        /// <summary>
        /// 允許iremit手續費會說"請洽客服人員"而非顯示XX元手續費
        /// </summary>
        public static int? CanIRemitFee { get; set; }

        /// <summary>
        /// CultureInfo
        /// </summary>
        public static string Locale { get; set; }

        /// <summary>
        /// 下載APP的Share Link
        /// </summary>
        public static string AppShareLink { get; set; }

        /// <summary>
        /// 0.不需要更新合約, 1. 更新身份證字號 2.更新越南身份證號碼 3.更新護照號碼
        /// </summary>
        public static int NeedUpdateContract { get; set; }

        /// <summary>
        /// 0.一般會員, 1.為管理者
        /// </summary>
        public static int IsAdmin { get; set; }

        /// <summary>
        /// 1 外國人類型 2 本國人
        /// </summary>
        public static int ARCPhotoType { get; set; }

        /// <summary>
        /// 起始路徑(Inital Route)
        /// </summary>
        public static string Route { get; set; }

        /// <summary>
        /// 指定顯示哪一頁
        /// </summary>
        public static string ShowPage { get; set; }
        /// <summary>
        /// 點擊指定元件(Banner)
        /// </summary>
        public static int ClickTo { get; set; }
        /// <summary>
        /// 白名單內人員的Messages
        /// </summary>
        public static DisplayMessage DisplayMessage { get; set; }
        /// <summary>
        /// 是否執行新的註冊流程, 0:New Register Flow, 1:Normal Register Flow, 2:User no agree the policy
        /// </summary>
        public static int CanRunNewRegisterUI { get; set; }
        #endregion

        #region Camera Capture
        /// <summary>
        /// Filled from outside this class; GetCameraCapture only reads it and treats null and an
        /// empty list alike.
        /// </summary>
        public static List<AppCameraCapture> CameraCapture { get; set; }
        /// <summary>
        /// Returns the first entry whose type equals the given type and whose version contains the
        /// given version as a substring, or null when the list is missing, empty or has no match.
        /// Example: with entries versioned "2.1.0" and then "12.1", both of the right type, asking
        /// for "2.1" returns the "2.1.0" entry, because it comes first and "12.1" also contains
        /// "2.1".
        /// </summary>
        public static AppCameraCapture GetCameraCapture(string version, int type)
        {
            // This early exit keeps FirstOrDefault from running on a null list.
            if (CameraCapture == null || CameraCapture.Count == 0)
                return null;

            // string.Contains is an ordinal, case-sensitive test, so "V2" does not match "v2".
            var c = CameraCapture.FirstOrDefault(c => c.type == type && c.version.Contains(version));
            return c;
        }

        #endregion

        /// <summary>
        /// Maps CountryId 1 and 2 to their display names; any other id, including the default 0
        /// before CountryId is set, gives an empty string.
        /// </summary>
        public static string CountryName
        {
            get
            {
                if (CountryId == 1)
                    return "印尼";
                else if (CountryId == 2)
                    return "越南";
                return "";
            }
        }


        public static string CultureName
        {
            get
            {
                // Any exception while reading the current culture is swallowed and the empty
                // string is returned, so this getter does not throw.
                try
                {
                    if (CultureInfo.CurrentCulture != null)
                        return CultureInfo.CurrentCulture.Name;
                }
                catch
                {

                }
                return "";
            }
        }

        /// <summary>
        /// 判斷Culture來替換語系檔
        /// </summary>
        public static List<LangObject> LangObjects { get; set; }

        /// <summary>
        /// 緩衝服務費
        /// </summary>
        public static List<ListObject<int>> ServiceCharges { get; set; }

        /// <summary>
        /// login account
        /// </summary>
        public static string LoginAccount
        {
            // Reads the stored string. A value of exactly 10 characters is returned as stored, and
            // any other non-empty value is treated as Base64 and decoded.
            get
            {
                var a = GetString("LoginAccount");
                // Base64 output length is always a multiple of 4, so an encoded value is never 10
                // characters long; the length test tells the plain 10-character form apart from
                // the encoded form.
                if (!string.IsNullOrEmpty(a) && a.Length != 10)
                    a = Base64Decode(a);

                return a;
            }
            set
            {
                var a = value;
                // Mirrors the getter so set and get round-trip. Example: "abcdefghij" is stored
                // unchanged, while "abc" is stored as "YWJj" and decoded back to "abc" on read;
                // null and empty are stored as they are.
                if (!string.IsNullOrEmpty(a) && a.Length != 10)
                    a = Base64Encode(a);

                SetValue("LoginAccount", a);
            }
        }

        /// <summary>
        /// base64 encode
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public static string Base64Encode(string plainText)
        {
            // Uses UTF-8 bytes, so non-ASCII text survives the round trip through Base64Decode.
            // Encoding.GetBytes throws on null, which is why LoginAccount checks for null or empty
            // before calling this.
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Inverse of Base64Encode. Convert.FromBase64String throws FormatException on input that
        /// is not valid Base64, and this method does not catch it.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// 保存Object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="obj"></param>
        public static void SaveObject<T>(string key, T obj)
        {
            // Any serialization error is swallowed and SetValue is never reached, so the value
            // already stored under the key stays in place.
            try
            {
                // The object is stored as a JSON string, so the Properties entry is plain text
                // that GetString can return and LoadObject can parse.
                var json = JsonConvert.SerializeObject(obj);
                SetValue(key, json);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 清除Object
        /// </summary>
        /// <param name="key"></param>
        public static void CleanObject(string key)
        {
            // Stores null instead of removing the key; afterwards GetString returns null and
            // LoadObject returns default(T).
            SetValue(key, null);
        }

        /// <summary>
        /// 讀取Object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T LoadObject<T>(string key)
        {
            // A missing key, a null value, an empty string and JSON that fails to deserialize all
            // give default(T), which is null for reference types and 0 for int. Example:
            // LoadObject<int> on a key that was never saved returns 0.
            try
            {
                var json = GetString(key);
                if (!string.IsNullOrEmpty(json))
                {
                    var data = JsonConvert.DeserializeObject<T>(json);
                    return data;
                }
                return default(T);
            }
            catch
            {

            }
            // Reached only when reading or deserializing threw inside the try block.
            return default(T);

        }

        /// <summary>
        /// 是否註冊完成
        /// </summary>
        public static int RegisterPage
        {
            get
            {
                // Falls back to 0 when the key is missing, null or not an integer.
                return GetInt("RegisterPage", 0);
            }
            set
            {
                SetValue("RegisterPage", value);
            }
        }

        /// <summary>
        /// 使用新版本提示畫面
        /// </summary>
        public static int ModelVersion
        {
            get
            {
                // Unlike the other persisted ints here, the fallback is 1, so a fresh install
                // reads 1 until another value is stored.
                return GetInt("ModelVersion", 1);
            }
            set
            {
                SetValue("ModelVersion", value);
            }
        }

        /// <summary>
        /// 目前的付款類型
        /// </summary>
        public static int PaymentType
        {
            get
            {
                return GetInt("PaymentType", 0);
            }
            set
            {
                SetValue("PaymentType", value);
            }
        }


        /// <summary>
        /// This and the int properties below follow the same pattern: they write through SetValue
        /// and read with GetInt, falling back to 0 when the key is missing, null or not an integer.
        /// </summary>
        public static int PaymentMode
        {
            get
            {
                return GetInt("PaymentMode", 0);
            }
            set
            {
                SetValue("PaymentMode", value);
            }
        }

        public static int PaymentLevel1
        {
            get
            {
                return GetInt("PaymentLevel1", 0);
            }
            set
            {
                SetValue("PaymentLevel1", value);
            }
        }

        public static int PaymentLevel2
        {
            get
            {
                return GetInt("PaymentLevel2", 0);
            }
            set
            {
                SetValue("PaymentLevel2", value);
            }
        }

        public static int CanUseOldVersion
        {
            get
            {
                return GetInt("CanUseOldVersion", 0);
            }
            set
            {
                SetValue("CanUseOldVersion", value);
            }

        }

        public static int NorlaTraAmount
        {
            get
            {
                return GetInt("NorlaTraAmount", 0);
            }
            set
            {
                SetValue("NorlaTraAmount", value);
            }
        }

        /// <summary>
        /// The string-backed properties return null when nothing has been stored yet.
        /// </summary>
        public static string NorlaTraID
        {
            get
            {
                return GetString("NorlaTraID");
            }
            set
            {
                SetValue("NorlaTraID", value);
            }
        }

        public static string NorlaTraPRN
        {
            get
            {
                return GetString("NorlaTraPRN");
            }
            set
            {
                SetValue("NorlaTraPRN", value);
            }
        }



        /// <summary>
        /// 貨幣
        /// </summary>
        public static string Currency
        {
            get
            {
                return GetString("Currency");
            }
            set
            {
                SetValue("Currency", value);
            }
        }

        /// <summary>
        /// 裝置ID(設備)
        /// </summary>
        public static string DeviceID
        {
            get
            {
                return GetString("DeviceID");
            }
            set
            {
                SetValue("DeviceID", value);
            }
        }

        /// <summary>
        /// PushCode
        /// </summary>
        public static string PushCode
        {
            get
            {
                return GetString("PushCode");
            }
            set
            {
                SetValue("PushCode", value);
            }
        }

        /// <summary>
        /// 推播 Token
        /// </summary>
        public static string PushToken
        {
            get
            {
                return GetString("PushToken");
            }
            set
            {
                SetValue("PushToken", value);
            }
        }

        /// <summary>
        /// Login Token
        /// </summary>
        public static string LoginToken
        {
            get
            {
                // This getter never returns null or empty. The first read on a fresh store creates
                // the token, and later reads return that same saved value.
                string token = GetString("LoginToken");

                if (!string.IsNullOrEmpty(token))
                {
                    return token;
                }
                else
                {
                    // Guid.ToString() gives the 36-character hyphenated form, which is saved
                    // before it is returned so the next read finds it.
                    token = Guid.NewGuid().ToString();
                    SetValue("LoginToken", token);
                    return token;
                }
            }
            // Setting null or an empty string makes the next get generate and store a new GUID.
            set
            {
                SetValue("LoginToken", value);
            }
        }

        /// <summary>
        /// 推播 Device Token (陣列)
        /// </summary>
        public static string DeviceToken
        {
            get
            {
                return GetString("DeviceToken");
            }
            set
            {
                SetValue("DeviceToken", value);
            }
        }

        /// <summary>
        /// 多國語系
        /// </summary>
        public static int Language
        {
            get
            {
                return GetInt("Language", 0);
            }
            set
            {
                SetValue("Language", value);
            }
        }

        /// <summary>
        /// 是否登入成功 1:從沒登入過，需要打開登入畫面 2.曾經登入並退出，需要關注登入畫面 3:登入成功
        /// </summary>
        public static int LoginStatus
        {
            get
            {
                // Returns 0 when nothing has been stored, a value that is none of the documented
                // states 1 to 3.
                return GetInt("LoginStatus", 0);
            }
            set
            {
                SetValue("LoginStatus", value);
            }
        }

        /// <summary>
        /// 設備狀態 
        /// </summary>
        public static int DeviceStatus
        {
            get
            {
                return GetInt("DeviceStatus", 0);
            }
            set
            {
                SetValue("DeviceStatus", value);
            }
        }

        /// <summary>
        /// 是否更換號碼 
        /// </summary>
        public static int ChangePhone
        {
            get
            {
                return GetInt("ChangePhone", 0);
            }
            set
            {
                SetValue("ChangePhone", value);
            }
        }

        /// <summary>
        /// 是否在執行Main Task
        /// </summary>
        public static int RunMainTask
        {
            get
            {
                return GetInt("RunMainTask", 0);
            }
            set
            {
                SetValue("RunMainTask", value);
            }
        }

        /// <summary>
        /// 是否開啟推播
        /// </summary>
        public static int EnablePush
        {
            get
            {
                return GetInt("EnablePush", 0);
            }
            set
            {
                SetValue("EnablePush", value);
            }
        }

        /// <summary>
        /// 登入方式
        /// </summary>
        public static int LoginMode
        {
            get
            {
                return GetInt("LoginMode", 0);
            }
            set
            {
                SetValue("LoginMode", value);
            }
        }

        /// <summary>
        /// 是否登入過App，當收到Push時，不會意外的跑app首頁
        /// </summary>
        public static int HasLogin
        {
            get
            {
                return GetInt("HasLogin", 0);
            }
            set
            {
                SetValue("HasLogin", value);
            }
        }

        /// <summary>
        /// 儲存InstallReferrer時所連結進來的網址
        /// </summary>
        public static string ReferrerUrl
        {
            get
            {
                return GetString("ReferrerUrl");
            }
            set
            {
                SetValue("ReferrerUrl", value);
            }
        }

        /// <summary>
        /// 推薦碼
        /// </summary>
        public static int PromoID { get; set; }

        /// <summary>
        /// 是否使用優惠券
        /// </summary>
        public static bool HasDiscount { get; set; }

        /// <summary>
        /// 會員唯一號碼
        /// </summary>
        public static int MemberID { get; set; }

        /// <summary>
        /// 邀請碼
        /// </summary>
        public static string InviteCode { get; set; }

        /// <summary>
        /// 匯率
        /// </summary>
        public static double Rate { get; set; }

        /// <summary>
        /// 促銷匯率
        /// </summary>
        public static double PromoRate { get; set; }

        /// <summary>
        /// 緩衝服務費
        /// </summary>
        public static int ServiceCharge { get; set; }

        /// <summary>
        /// 點數
        /// </summary>
        public static int Point { get; set; }

        /// <summary>
        /// 更新受款人ID
        /// </summary>
        public static int UpdateRecipientId { get; set; }

        /// <summary>
        /// 步銀帳號
        /// </summary>
        public static string EddaSyralorAccount { get; set; }

        /// <summary>
        /// 提交訂單
        /// </summary>
        public static Order Order { get; set; }

        /// <summary>
        /// 會員資料
        /// </summary>
        public static Member member { get; set; }

        /// <summary>
        /// 預註冊會員
        /// </summary>
        public static PreMember PreMember { get; set; }

        /// <summary>
        /// 選單圖示
        /// </summary>
        public static List<MenuIcon> MenuIcons { get; set; }

        /// <summary>
        /// 離開系統時間
        /// </summary>
        public static DateTime? LeaveTime
        {
            get
            {
                // Reads back through GetDateTime, which parses the stored value's text form and
                // gives null when it is missing or cannot be parsed.
                return GetDateTime("LeaveTime");
            }
            set
            {
                // Stores the DateTime itself, or null to clear it; the text conversion happens
                // only on read.
                SetValue("LeaveTime", value);
            }
        }

        /// <summary>
        /// 紀錄第一次登入失敗時間
        /// </summary>
        public static DateTime? LastLoginErrorTime
        {
            get
            {
                return GetDateTime("LastLoginErrorTime");
            }
            set
            {
                SetValue("LastLoginErrorTime", value);
            }
        }

        /// <summary>
        /// 登入次數錯誤
        /// </summary>
        public static int? LoginErrorCount { get; set; }

        /// <summary>
        /// 起始年月日
        /// </summary>
        public static DateTime? NorlaTraStartDate
        {
            get
            {
                // Same store-and-parse round trip as LeaveTime, under its own key.
                return GetDateTime("NorlaTraStartDate");
            }
            set
            {
                SetValue("NorlaTraStartDate", value);
            }
        }

        public static DateTime? NorlaTraEndDate
        {
            get
            {
                return GetDateTime("NorlaTraEndDate");
            }
            set
            {
                SetValue("NorlaTraEndDate", value);
            }
        }

        #region SaveProperty
        /// <summary>
        /// 取得設定檔
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetString(string key)
        {
            // Returns null when there is no running Application, when the key is absent or when
            // its value is null; otherwise it returns the value's ToString(), so a stored int 5
            // comes back as "5".
            var app = Xamarin.Forms.Application.Current;
            if (app != null)
            {
                if (app.Properties.ContainsKey(key) && app.Properties[key] != null)
                {
                    return app.Properties[key].ToString();
                }
            }

            return null;
        }


        /// <summary>
        /// 取得設定檔
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int? GetInt(string key)
        {
            // Unlike GetString, this reads Application.Current without a null check, so it needs
            // the application object to exist.
            var app = Xamarin.Forms.Application.Current;
            int i;
            // A missing key, a null value or text that int.TryParse rejects, such as "12a" or a
            // number beyond int range, all give null.
            if (app.Properties.ContainsKey(key) && app.Properties[key] != null && int.TryParse(app.Properties[key].ToString(), out i))
            {
                return i;
            }

            return null;
        }

        /// <summary>
        /// 取得設定檔
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int GetInt(string key, int def)
        {
            // Uses the same test as the nullable overload but returns def instead of null.
            // Example: stored "7" gives 7, while stored "x" or no entry gives def.
            var app = Xamarin.Forms.Application.Current;

            int i;
            if (app.Properties.ContainsKey(key) && app.Properties[key] != null && int.TryParse(app.Properties[key].ToString(), out i))
            {
                return i;
            }

            return def;
        }

        public static DateTime? GetDateTime(string key)
        {
            // Like GetInt, this reads Application.Current without a null check.
            var app = Xamarin.Forms.Application.Current;

            DateTime dt;
            // The stored DateTime is parsed from its ToString() text. Both ToString and TryParse
            // use the current culture, and the default format keeps only whole seconds, so
            // fractional seconds are lost on the round trip.
            if (app.Properties.ContainsKey(key) && app.Properties[key] != null && DateTime.TryParse(app.Properties[key].ToString(), out dt))
            {
                return dt;
            }
            return null;
        }

        /// <summary>
        /// 存檔
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static async void SetValue(string key, object value)
        {

            // Does nothing when there is no running Application, so a value set before one exists
            // is not kept.
            var app = Xamarin.Forms.Application.Current;
            if (app != null)
            {
                // An existing key is overwritten and a new one is added. The dictionary changes
                // before the await, so a getter called straight after sees the new value even
                // while the save is still running.
                if (app.Properties.ContainsKey(key))
                {
                    app.Properties[key] = value;
                }
                else
                {
                    app.Properties.Add(key, value);
                }
                // SavePropertiesAsync persists the whole Properties dictionary. Because this
                // method is async void, callers cannot await the save or observe whether it
                // succeeds.
                await app.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Returns the same value as CultureName, but without the null check or try/catch, so an
        /// exception from CultureInfo.CurrentCulture reaches the caller.
        /// </summary>
        public static string CurrentCulture
        {
            get
            {
                return CultureInfo.CurrentCulture.Name;
            }
        }

        /// <summary>
        /// 預註冊時上傳的Banner Url
        /// </summary>
        public static string DefaultBannerUrl
        {
            get
            {
                return GetString("DefaultBannerUrl");
            }
            set
            {
                SetValue("DefaultBannerUrl", value);
            }
        }

        /// <summary>
        /// 緩衝活動導向時，該頁面行為為？
        /// </summary>
        public static JsPageActive JsPageActive { get; set; }

        /// <summary>
        /// 預註冊時上傳的Banner圖片位置
        /// </summary>
        public static string DefaultBannerLocationPath
        {
            get
            {
                return GetString("DefaultBannerLocationPath");
            }
            set
            {
                SetValue("DefaultBannerLocationPath", value);
            }
        }


        /// <summary>
        /// Kept only in memory, unlike the persisted string properties around it.
        /// </summary>
        public static string CameraPreviewFinishPage { set; get; }

        /// <summary>
        /// 註冊級別
        /// 1.一般註冊: BasicInfo->Country->ArcPhoto->IdentityCardInfo->ContractPage->SignaturePage->Bind Bank Account
        /// 2.3步註冊: BasicInfo->ArcPhoto->SystemError+等待
        /// 1+2.先走1->OCR判斷是否有照像->等待
        /// 3.審查中
        /// </summary>
        public static int RegisterScreen { get; set; }

        /// <summary>
        /// 預註冊
        /// </summary>
        public static bool isPreRegister { get; set; }

        /// <summary>
        /// 客戶專屬問答集
        /// </summary>
        public static List<cust_question_and_answer> CustQandA { get; set; }

        /// <summary>
        /// 分享的image
        /// </summary>
        public static string ShareInfoImageUrl { get; set; }

        /// <summary>
        /// 分享的文字
        /// </summary>
        public static string ShareInfoText { get; set; }

        /// <summary>
        /// 客戶或客服人員是否互傳訊息
        /// </summary>
        public static int CustNotice { get; set; }

        /// <summary>
        /// 禮品領取的Banners
        /// </summary>
        public static List<Banner> GiftBanners { get; set; }

        /// <summary>
        /// 0.必須先選滙款方式再進App 1.點我進去(CP值) 2.要跟舊版本一樣
        /// </summary>
        public static int CanThai { get; set; }

        /// <summary>
        /// 改變使用中按鈕名稱
        /// </summary>
        public static string EddaButton { get; set; }

        /// <summary>
        /// 改變銀行的logo 220:步銀 else:國泰 安泰
        /// </summary>
        public static int SyralorEdda { get; set; }

        #endregion

        /// <summary>
        /// 現行系統主畫面(舊)
        /// </summary>
        public static string OldMainURL = "/NavigationPage/MainPage?createTab=RatePage&createTab=SearchPage&createTab=SharePage&createTab=MemberPage&createTab=CustomerPage";

        /// <summary>
        /// 現行系統主畫面
        /// </summary>
        public static string MainURL = "/NavigationPage/IDRMainPage";

        /// <summary>
        /// (新)越南系統主畫面(舊)
        /// </summary>
        public static string OldMainURL2 = "/NavigationPage/MainPage?createTab=CurrencyPage&createTab=SearchPage&createTab=SharePage&createTab=MemberPage&createTab=CustomerPage";

        /// <summary>
        /// (新)越南系統主畫面
        /// </summary>
        public static string MainURL2 = "/NavigationPage/VNDMainPage";

        /// <summary>
        /// (新)菲律賓系統主畫面(舊)
        /// </summary>
        public static string OldMainURL3 = "/NavigationPage/MainPage?createTab=PaymentType3Page&createTab=SearchPage&createTab=SharePage&createTab=MemberPage&createTab=CustomerPage";

        /// <summary>
        /// (新)菲律賓系統主畫面
        /// </summary>
        public static string MainURL3 = "/NavigationPage/PHPMainPage";


        /// <summary>
        /// 網頁控制鈕路徑
        /// </summary>
        public static string CustomUrl = "https://line.me/R/ti/p/%40example";
        /// <summary>
        /// The four store addresses start with the same value as CustomUrl but are separate mutable
        /// fields, so each can be changed on its own.
        /// </summary>
        public static string Store1Url = "https://line.me/R/ti/p/%40example";
        public static string Store2Url = "https://line.me/R/ti/p/%40example";
        public static string Store3Url = "https://line.me/R/ti/p/%40example";
        public static string Store4Url = "https://line.me/R/ti/p/%40example";
        public static string CustomerServiceUrl = "https://customer-service.example";
        public static string HelpdeskUrl = "https://helpdesk.example";
        public static string IDRHelpdeskUrl = "https://support.transferapp.example";
        public static string PHPHelpdeskUrl = "https://customer.example";

        /// <summary>
        /// 快遞網路請求的api-version
        /// </summary>
        public static string ApiVersion = "v1.0";
    }

  
}
