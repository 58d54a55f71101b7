/*
 * Wraps the mobile app's calls to a remote HTTP API and hands back each reply as a deserialized
 * Result. Most methods follow the same path: log an App Center event, take a Unix timestamp from
 * Tool.GetUnixTime, and build an MD5 digest with Tool.MD5Encrypt over the timestamp and
 * request-specific fields wrapped in a fixed prefix and suffix. They then send the request through
 * the one shared HttpClient, read the body as a string, and deserialize it only when the status
 * code is a success; any other status returns null. Network failures and timeouts are not caught,
 * so they reach the caller as exceptions. The URL base, login token, device ids and language come
 * from the static AppData, so the login methods must have filled AppData before the token-based
 * calls are useful.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace BelveVel.Service
{
    /// <summary>
    /// App api v6.0
    /// </summary>
    public class Data6Service
    {
        /// <summary>
        /// One HttpClient serves every method in the instance, so its timeout, buffer limit and
        /// Accept header apply to all requests made through this service.
        /// </summary>
        private HttpClient client;
        /// <summary>
        /// Only LoadMemberAsync(), CreatePincodeAsync and LoadContractAsync build their URLs from
        /// this field. Most other methods hardcode "v6.0", GetBanners, LoadMessagesListAsync and
        /// MsgReceive use "v3.0", and the other LoadMemberAsync and UpdateMemberAsync use
        /// AppData.ApiVersion, so changing this value does not move the whole service.
        /// </summary>
        private string ApiVersion = "v6.0";
        public Data6Service()
        {
            Analytics.TrackEvent("Data6Service Start");

            client = new HttpClient();
            // 60000 ms is 60 seconds. A request that runs longer is cancelled, and the awaiting
            // caller gets an exception rather than a null result.
            client.Timeout = TimeSpan.FromMilliseconds(60000);
            // Responses are buffered up to 256000 bytes. A larger reply makes the read fail with
            // an HttpRequestException instead of returning a truncated body.
            client.MaxResponseContentBufferSize = 256000;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// 更新會員資料
        /// </summary>
        /// <param name="member">會員內容</param>
        public async Task<Result> UpdateMemberAsync(Member member)
        {
            // A null member short-circuits to null before any device data is read or any request
            // is made.
            Analytics.TrackEvent("UpdateMemberAsync Start");
            if (member == null)
            {
                return null;
            }
            // These assignments change the caller's own Member object, so the caller still sees
            // the stamped device fields after the call. UpdateMemberAsync stamps MemberVersion 2,
            // while RegisterAsync stamps 4.
            member.Version = AppInfo.VersionString;
            member.device = DeviceInfo.Model;
            member.manufacturer = DeviceInfo.Manufacturer;
            member.deviceName = DeviceInfo.Name;
            member.MemberVersion = 2;
            member.deviceVersion = DeviceInfo.VersionString;
            // No timestamp or hash is added here. The request is identified only by the login
            // token in the path, and the path uses AppData.ApiVersion, not the local field.
            string url = AppData.ApiUrl + "/" + AppData.ApiVersion + "/Member/" + AppData.LoginToken;

            StringContent body = new StringContent(JsonConvert.SerializeObject(member), System.Text.Encoding.UTF8, "application/json");

            // Any HttpClient failure such as a timeout or lost connection propagates from this
            // await. Only a completed response with a non-success status becomes the null return
            // below.
            HttpResponseMessage response = await client.PostAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }
        /// <summary>
        /// 載入會員資料
        /// </summary>
        /// <param name="member_id">會員ID</param>
        /// <param name="login_token">LOGINTOKEN</param>
        public async Task<Result> LoadMemberAsync(int member_id, string login_token)
        {
            Analytics.TrackEvent("LoadMemberAsync Start");

            // In this overload the member id goes before the timestamp in the digest, then the
            // token. For id 7, timestamp 1000 and token "abc", the hashed text is prefix + "7" +
            // "1000" + "abc" + suffix. Reordering any part changes the digest.
            double timestamp = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + member_id.ToString() + timestamp.ToString() + login_token + "1234");

            // The token goes in the path, and the same id and timestamp that went into the digest
            // are repeated as query values alongside it.
            string url = string.Format("{0}/{1}/Member/{2}?id={3}&t={4}&hash={5}",
                                        AppData.ApiUrl,
                                        AppData.ApiVersion,
                                        login_token,
                                        member_id,
                                        timestamp,
                                        hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }
        /// <summary>
        /// 登入
        /// </summary>
        /// <param name="account">帳號</param>
        /// <param name="password">密碼</param>
        /// <param name="device_id">裝置ID</param>
        /// <param name="push_code">推播碼</param>
        /// <param name="country_id">國家代碼</param>
        /// <param name="app_type">1:越南2:印尼</param>
        public async Task<Result> LoginAsync(string account, string password, string device_id, string push_code, int country_id, int app_type)
        {
            Analytics.TrackEvent("LoginAsync Start");

            double timestamp = Tool.GetUnixTime();
            // The digest is built from the plain password and every login field before the
            // password is encoded below. The Base64 form therefore goes in the body, but the hash
            // covers the original text.
            string hash = Tool.MD5Encrypt("5678" + account + password + device_id + push_code + country_id.ToString() + app_type.ToString() + timestamp.ToString() + "1234");

            string url = AppData.ApiUrl + "/v6.0/Login";
            // The initial 0 is never sent: both branches overwrite it, giving 1 when the platform
            // reports notifications as registered and -1 otherwise.
            int PushEnabledStatus = 0;

            // The notification check goes through DependencyService, so it depends on a platform
            // implementation of INotificationsInterface having been registered.
            if (DependencyService.Get<INotificationsInterface>().registeredForNotifications() == true)
            {
                PushEnabledStatus = 1;
            }
            else
                PushEnabledStatus = -1;

            // LoginAsync encodes the password with Base64, whereas Login2Async and
            // ChangePhoneAsync pass it through EncryptHelper.Encrypt. The form the body carries
            // differs between these calls.
            password = EncryptHelper.Base64Encode(password);

            JObject parameters = new JObject();
            parameters.Add(new JProperty("account", account));
            parameters.Add(new JProperty("password", password));
            parameters.Add(new JProperty("device_id", device_id));
            parameters.Add(new JProperty("push_code", push_code));
            parameters.Add(new JProperty("country_id", country_id));
            parameters.Add(new JProperty("app_type", app_type));
            parameters.Add(new JProperty("version", AppData.Version));
            parameters.Add(new JProperty("platform", Device.RuntimePlatform));
            parameters.Add(new JProperty("promo_id", AppData.PromoID));
            parameters.Add(new JProperty("push_enable_status", PushEnabledStatus));
            // The digest travels inside the JSON body under "hash", unlike Login2Async, which puts
            // the digest and timestamp in the query string.
            parameters.Add("hash", hash);



            StringContent body = new StringContent(parameters.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        public async Task<Result> Login2Async(string account, string password, string device_id, string push_code, int country_id, int app_type)
        {
            Analytics.TrackEvent("Login2Async Start");

            double timestamp = Tool.GetUnixTime();
            // This digest covers fewer fields than LoginAsync's: account, plain password, device
            // id and timestamp only. Push code, country and app type are sent in the body but are
            // not in the hash.
            string hash = Tool.MD5Encrypt("5678" + account + password + device_id + timestamp.ToString() + "1234");

            // The device id goes in the URL path rather than the body, and the timestamp and
            // digest go in the query.
            string url = string.Format("{0}/v6.0/Login2/{1}?t={2}&hash={3}", AppData.ApiUrl, device_id, timestamp, hash);
            int PushEnabledStatus = 0;

            if (DependencyService.Get<INotificationsInterface>().registeredForNotifications() == true)
            {
                PushEnabledStatus = 1;
            }
            else
                PushEnabledStatus = -1;

            // The password is transformed after hashing, so the digest is over the plain value and
            // the body carries the EncryptHelper.Encrypt output.
            password = EncryptHelper.Encrypt(password);

            JObject parameters = new JObject();
            parameters.Add(new JProperty("account", account));
            parameters.Add(new JProperty("password", password));
            parameters.Add(new JProperty("push_code", push_code));
            parameters.Add(new JProperty("country_id", country_id));
            parameters.Add(new JProperty("app_type", app_type));
            parameters.Add(new JProperty("version", AppData.Version));
            parameters.Add(new JProperty("platform", Device.RuntimePlatform));
            parameters.Add(new JProperty("promo_id", AppData.PromoID));
            parameters.Add(new JProperty("push_enable_status", PushEnabledStatus));

            StringContent body = new StringContent(parameters.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }
        /// <summary>
        /// 載入會員資料
        /// </summary>
        public async Task<Result> LoadMemberAsync()
        {
            Analytics.TrackEvent("LoadMemberAsync Start");

            double timestamp = Tool.GetUnixTime();
            // Unlike the overload that takes an id, this form hashes only the timestamp and
            // AppData.LoginToken, so the member is identified by the stored token alone.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + AppData.LoginToken + "1234");

            // This call uses the class field ApiVersion, not AppData.ApiVersion as the other
            // LoadMemberAsync overload does.
            string url = string.Format("{0}/{1}/Member/{2}?t={3}&hash={4}", AppData.ApiUrl, ApiVersion, AppData.LoginToken, timestamp, hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }
        /// <summary>
        /// 送授權碼簡訊
        /// </summary>
        /// <param name="no">ARC號碼</param>
        public async Task<Result> CreatePincodeAsync(string no)
        {
            Analytics.TrackEvent("CreatePincodeAsync Start");
            double timestamp = Tool.GetUnixTime();
            // The ARC number is appended after the login token in the digest and also sent as the
            // "no" query value. It is inserted into the URL exactly as passed, so the same string
            // must serve both places.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + AppData.LoginToken + no + "1234");

            string url = string.Format("{0}/{1}/CreatePincode/{2}?no={3}&t={4}&hash={5}", AppData.ApiUrl, ApiVersion, AppData.LoginToken, no, timestamp, hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }
        /// <summary>
        /// 確認服務條款
        /// </summary>
        public async Task<Result> LoadContractAsync()
        {
            Analytics.TrackEvent("LoadContractAsync Start");
            double timestamp = Tool.GetUnixTime();
            // The current language is both hashed and sent as "c". This is one of the few calls
            // whose digest does not include a login token, so it can run before login.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + AppData.Language.ToString() + "1234");

            string url = string.Format("{0}/{1}/LoadContract?t={2}&hash={3}&c={4}", AppData.ApiUrl, ApiVersion, timestamp, hash, AppData.Language);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }
        /// <summary>
        /// 登出
        /// </summary>
        public async Task<Result> LogoutAsync()
        {
            Analytics.TrackEvent("LogoutAsync Start");

            double timestamp = Tool.GetUnixTime();
            // The digest covers timestamp then login token. For timestamp 1000 and token "abc",
            // the hashed text is prefix + "1000" + "abc" + suffix.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + AppData.LoginToken + "1234");

            string url = string.Format("{0}/v6.0/Logout/{1}?t={2}&hash={3}", AppData.ApiUrl, AppData.LoginToken, timestamp, hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }
        /// <summary>
        /// FB Share Image
        /// </summary>
        public async Task<Result> GetFBSharedImageUrlAsync(string no)
        {
            Analytics.TrackEvent("GetFBSharedImageUrlAsync Start");
            double timestamp = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + AppData.LoginToken + "1234");

            // The request goes to AppData.FBShareImageUrl instead of the API base, with only the
            // "no" value appended and no timestamp or hash in the URL.
            var url = AppData.FBShareImageUrl + "?no=" + no;

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }

        /// <summary>
        /// 取得現抵現列表
        /// </summary>
        public async Task<Result> LoadGiftsListAsync(string login_token)
        {
            Analytics.TrackEvent("LoadGiftsListAsync Start");

            double timestamp = Tool.GetUnixTime();
            // Unlike most calls, this one takes the login token as a parameter instead of reading
            // AppData.LoginToken, so the token in the digest and in the path is whatever the
            // caller passes.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + login_token + "1234");

            string url = string.Format("{0}/v6.0/Gifts/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token, timestamp, hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }

        /// <summary>
        /// 兌換現抵現
        /// </summary>
        public async Task<Result> ExchangeGiftAsync(string login_token, int id)
        {
            Analytics.TrackEvent("LoadGifExchangeGiftAsynctsListAsync Start");

            double timestamp = Tool.GetUnixTime();
            // The gift id is hashed after the token and also sent as "id". Both uses must agree
            // for the digest in the query to correspond to the id in the query.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + login_token + id.ToString() + "1234");

            string url = string.Format("{0}/v6.0/ExchangeGift/{1}?t={2}&hash={3}&id={4}",
                                AppData.ApiUrl,
                                login_token,
                                timestamp,
                                hash,
                                id);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;

        }

        public async Task<Result> RegisterPageAsync(string device_id, int page_id)
        {
            Analytics.TrackEvent("RegisterPageAsync Start");

            double timestamp = Tool.GetUnixTime();
            // The device id and page id identify the request here, with no login token. The
            // language is sent as "lang" but is not part of the digest.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + device_id + page_id.ToString() + "1234");

            string url = string.Format("{0}/v6.0/RegisterPage/{1}?t={2}&hash={3}&id={4}&lang={5}",
                                AppData.ApiUrl,
                                device_id,
                                timestamp,
                                hash,
                                page_id,
                                AppData.Language);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }
        /// <summary>
        /// 變更手機號碼
        /// </summary>
        public async Task<Result> ChangePhoneAsync(string arc_no, string password, string phone1, string phone2, string device_id, int country_id)
        {
            Analytics.TrackEvent("ChangePhoneAsync Start");

            double timestamp = Tool.GetUnixTime();

            string url = AppData.ApiUrl + "/v6.0/ChangePhone";
            // The digest is taken over the plain password together with both phone numbers, device
            // id, country and timestamp, before the password is encrypted on the next line.
            string hash = Tool.MD5Encrypt("5678" + arc_no + password + phone1 + phone2 + device_id + country_id.ToString() + timestamp.ToString() + "1234");

            password = EncryptHelper.Encrypt(password);

            JObject parameters = new JObject();
            parameters.Add(new JProperty("arc_no", arc_no));
            parameters.Add(new JProperty("password", password));
            parameters.Add(new JProperty("phone1", phone1));
            parameters.Add(new JProperty("phone2", phone2));
            parameters.Add(new JProperty("device_id", device_id));
            parameters.Add(new JProperty("country_id", country_id));
            // The body carries the same timestamp and digest as JSON fields. A change to either
            // the hashed fields or the body fields affects both.
            parameters.Add(new JProperty("time", timestamp));
            parameters.Add(new JProperty("hash", hash));


            StringContent body = new StringContent(parameters.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");







            HttpResponseMessage response = await client.PostAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// 註冊
        /// </summary>
        public async Task<Result> RegisterAsync(Member member)
        {
            Analytics.TrackEvent("RegisterAsync Start");

            // A null member returns null before any image is uploaded or any request is sent.
            if (member == null)
            {
                return null;
            }


            // As in the login methods, the push status ends up 1 or -1 and is carried in the body
            // as PushEnableStatus.
            int PushEnabledStatus = 0;

            if (DependencyService.Get<INotificationsInterface>().registeredForNotifications() == true)
            {
                PushEnabledStatus = 1;
            }
            else
                PushEnabledStatus = -1;

            member.Version = AppInfo.VersionString;
            member.device = DeviceInfo.Model;
            member.manufacturer = DeviceInfo.Manufacturer;
            member.deviceName = DeviceInfo.Name;
            // Registration stamps MemberVersion 4, whereas UpdateMemberAsync stamps 2. The push
            // token is taken from AppData.PushCode rather than passed in.
            member.MemberVersion = 4;
            member.deviceVersion = DeviceInfo.VersionString;
            member.PushToken = AppData.PushCode;
            member.PushEnableStatus = PushEnabledStatus;

            // 上傳圖片至Azure
            var azure = new AzureService();

            // Each image follows two paths. If bytes are present, they are uploaded under a new
            // name built from the ARC number, a fresh Guid and a fixed suffix, for example
            // "A123_<guid>_front.jpg". If no bytes are present, the name already on the member is
            // checked for existence in Azure. A failed upload or a missing image leads to
            // ErrorHelper.ThrowImageError.
            if (member.ARCFrontImage != null)
            {
                member.ARCFrontImageUrl = member.ArcNo + "_" + Guid.NewGuid() + "_front.jpg";

                var frontARC = new MemoryStream(member.ARCFrontImage);

                if (!await azure.UploadImageAsync(frontARC, member.ARCFrontImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
                // Clearing the byte array after upload means the JSON posted at the end carries
                // the generated blob name in ARCFrontImageUrl, with a null where the image bytes
                // were.
                member.ARCFrontImage = null;

            }
            else if (!await azure.CheckImageIsExist(member.ARCFrontImageUrl))
            {
                // The stale name is cleared before the error helper runs, so a member object that
                // is reused afterwards does not point at an image that Azure reported as absent.
                member.ARCFrontImageUrl = null;
                ErrorHelper.ThrowImageError();
            }

            // The back image uses the same upload-or-verify rule as the front image, with a
            // "_back.jpg" suffix.
            if (member.ARCBackImage != null)
            {
                member.ARCBackImageUrl = member.ArcNo + "_" + Guid.NewGuid() + "_back.jpg";

                var backARC = new MemoryStream(member.ARCBackImage);

                if (!await azure.UploadImageAsync(backARC, member.ARCBackImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
                member.ARCBackImage = null;
            }
            else if (!await azure.CheckImageIsExist(member.ARCBackImageUrl))
            {
                member.ARCBackImageUrl = null;
                ErrorHelper.ThrowImageError();
            }

            // The photo of the person holding the card follows the same rule, with a "_people.jpg"
            // suffix, and its bytes are cleared after upload.
            if (member.ARCAndPeopleImage != null)
            {
                member.ARCAndPeopleImageUrl = member.ArcNo + "_" + Guid.NewGuid() + "_people.jpg";

                var peopleARC = new MemoryStream(member.ARCAndPeopleImage);
                if (!await azure.UploadImageAsync(peopleARC, member.ARCAndPeopleImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
                member.ARCAndPeopleImage = null;
            }
            else if (!await azure.CheckImageIsExist(member.ARCAndPeopleImageUrl))
            {
                member.ARCAndPeopleImageUrl = null;
                ErrorHelper.ThrowImageError();
            }

            // The signature image follows the same rule, with a "_sign.jpg" suffix.
            if (member.SignImage != null)
            {
                member.SignImageUrl = member.ArcNo + "_" + Guid.NewGuid() + "_sign.jpg";
                
                var sign = new MemoryStream(member.SignImage);
                if (!await azure.UploadImageAsync(sign, member.SignImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
            }
            else if (!await azure.CheckImageIsExist(member.SignImageUrl))
            {
                member.SignImageUrl = null;
                ErrorHelper.ThrowImageError();
            }


            // The screenshot is uploaded or verified only when AppData.RegisterScreen is 1. For
            // any other value, Screenshot and ScreenshotUrl are left as they are.
            if (AppData.RegisterScreen == 1)
            {
                if (member.Screenshot != null)
                {
                    member.ScreenshotUrl = member.ArcNo + "_" + Guid.NewGuid() + "_Screenshot.jpg";

                    var Screenshots = new MemoryStream(member.Screenshot);
                    if (!await azure.UploadImageAsync(Screenshots, member.ScreenshotUrl))
                    {
                        ErrorHelper.ThrowImageError();
                    }

                }
                else if (!await azure.CheckImageIsExist(member.ScreenshotUrl))
                {
                    member.ScreenshotUrl = null;
                    ErrorHelper.ThrowImageError();
                }
            }
            // 轉為UTC時間(要變會之前時區)
            if (member.ArcExpire.Hour > 0)
            {
                // A date with hour 0 is left untouched. Any other hour is moved forward to the
                // next midnight while its minutes and seconds are kept. For example, 16:00 adds 8
                // hours to reach 00:00 the next day, and 23:00 adds 24 - 23 = 1 hour to reach the
                // same point.
                if (member.ArcExpire.Hour == 16)
                {
                    member.ArcExpire = member.ArcExpire.AddHours(8);
                }
                else
                    member.ArcExpire = member.ArcExpire.AddHours(24 - member.ArcExpire.Hour);
            }
            // The birthday is shifted by the same rule. For example, a value at 20:00 gains 24 -
            // 20 = 4 hours and becomes 00:00 of the following day.
            if (member.BirthDay.Hour > 0)
            {
                if (member.BirthDay.Hour == 16)
                {
                    member.BirthDay = member.BirthDay.AddHours(8);
                }
                else
                    member.BirthDay = member.BirthDay.AddHours(24 - member.BirthDay.Hour);
            }

            // Registration posts the whole member with no timestamp, hash or login token in the
            // URL. Any uploads above have already finished by this point, so their names are in
            // the body.
            string url = AppData.ApiUrl + "/v6.0/Register";

            StringContent body = new StringContent(JsonConvert.SerializeObject(member), System.Text.Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        public async Task<Result> UploadPhotoAsync(Member member)
        {
            Analytics.TrackEvent("UploadPhotoAsync Start");

            // A null member returns null before any upload is attempted.
            if (member == null)
            {
                return null;
            }
            // 上傳圖片至Azure
            var azure = new AzureService();

            // Unlike RegisterAsync, this method only uploads the images whose bytes are present. A
            // missing image is not checked in Azure, and its existing name is posted unchanged.
            if (member.ARCFrontImage != null)
            {
                member.ARCFrontImageUrl = member.ArcNo + "_" + Guid.NewGuid() + "_front.jpg";

                var frontARC = new MemoryStream(member.ARCFrontImage);
                if (!await azure.UploadImageAsync(frontARC, member.ARCFrontImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
                member.ARCFrontImage = null;
            }

            if (member.ARCBackImage != null)
            {
                member.ARCBackImageUrl = member.ArcNo + "_" + Guid.NewGuid() + "_back.jpg";

                var backARC = new MemoryStream(member.ARCBackImage);

                if (!await azure.UploadImageAsync(backARC, member.ARCBackImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
                member.ARCBackImage = null;
            }

            if (member.ARCAndPeopleImage != null)
            {
                member.ARCAndPeopleImageUrl = member.ArcNo + "_" + Guid.NewGuid() + "_people.jpg";

                var peopleARC = new MemoryStream(member.ARCAndPeopleImage);
                if (!await azure.UploadImageAsync(peopleARC, member.ARCAndPeopleImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
                member.ARCAndPeopleImage = null;
            }

            if (member.SignImage != null)
            {
                member.SignImageUrl = member.ArcNo + "_" + Guid.NewGuid() + "_sign.jpg";
                
                var sign = new MemoryStream(member.SignImage);
                if (!await azure.UploadImageAsync(sign, member.SignImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
            }

            // The timestamp and digest are taken after all uploads finish, so a long upload does
            // not age the timestamp that is sent.
            double timestamp = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + AppData.LoginToken + "1234");

            string url = string.Format("{0}/v6.0/UploadPhoto/{1}?t={2}&hash={3}",
                                                        AppData.ApiUrl,
                                                        AppData.LoginToken,
                                                        timestamp,
                                                        hash);


            StringContent body = new StringContent(JsonConvert.SerializeObject(member), System.Text.Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        public async Task<Result> UpdateRecipient1Async(RecipientUser user)
        {
            Analytics.TrackEvent("UpdateRecipient1Async Start");

            // A null user returns null with no request made.
            if (user == null)
            {
                return null;
            }

            // The digest uses the token carried on the RecipientUser object, not
            // AppData.LoginToken, and the URL holds no token. The serialized user is the only
            // place the token reaches the server.
            double timestamp = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + user.login_token + "1234");

            string url = string.Format("{0}/v6.0/Recipient1?t={1}&hash={2}", AppData.ApiUrl, timestamp, hash);

            StringContent body = new StringContent(JsonConvert.SerializeObject(user), System.Text.Encoding.UTF8, "application/json");

            // Recipient updates use PUT with the whole RecipientUser serialized as JSON.
            // Recipient1, Recipient2 and Recipient3 differ only in the path segment.
            HttpResponseMessage response = await client.PutAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }
        /// <summary>
        /// 更新收款人2資訊
        /// </summary>
        public async Task<Result> UpdateRecipient2Async(RecipientUser user)
        {
            Analytics.TrackEvent("UpdateRecipient2Async Start");

            if (user == null)
            {
                return null;
            }

            double timestamp = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + user.login_token + "1234");
            // Same digest and PUT shape as UpdateRecipient1Async, sent to the Recipient2 path.
            string url = string.Format("{0}/v6.0/Recipient2?t={1}&hash={2}", AppData.ApiUrl, timestamp, hash);

            StringContent body = new StringContent(JsonConvert.SerializeObject(user), System.Text.Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PutAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }

        public async Task<Result> UpdateRecipient3Async(RecipientUser user)
        {
            Analytics.TrackEvent("UpdateRecipient3Async Start");

            if (user == null)
            {
                return null;
            }

            double timestamp = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + user.login_token + "1234");
            // Same digest and PUT shape as the other recipient updates, sent to the Recipient3
            // path.
            string url = string.Format("{0}/v6.0/Recipient3?t={1}&hash={2}", AppData.ApiUrl, timestamp, hash);

            StringContent body = new StringContent(JsonConvert.SerializeObject(user), System.Text.Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PutAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }

        public async Task<Result> LoadRecipient2Async(int id)
        {
            Analytics.TrackEvent("LoadRecipient2Async Start");

            double timestamp = Tool.GetUnixTime();
            // The id precedes the timestamp in the digest, as in LoadMemberAsync(int, string). For
            // id 2, timestamp 1000 and token "abc", the hashed text is prefix + "2" + "1000" +
            // "abc" + suffix.
            string hash = Tool.MD5Encrypt("5678" + id.ToString() + timestamp.ToString() + AppData.LoginToken + "1234");
            string url = string.Format("{0}/v6.0/Recipient2/{1}?id={2}&t={3}&hash={4}",
                     AppData.ApiUrl,
                     AppData.LoginToken,
                     id,
                     timestamp,
                     hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }

        public async Task<Result> LoadRecipient3Async(int id)
        {
            Analytics.TrackEvent("LoadRecipient3Async Start");

            double timestamp = Tool.GetUnixTime();
            // Same id-first digest and URL layout as LoadRecipient2Async, on the Recipient3 path.
            string hash = Tool.MD5Encrypt("5678" + id.ToString() + timestamp.ToString() + AppData.LoginToken + "1234");
            string url = string.Format("{0}/v6.0/Recipient3/{1}?id={2}&t={3}&hash={4}",
                     AppData.ApiUrl,
                     AppData.LoginToken,
                     id,
                     timestamp,
                     hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }
        /// <summary>
        /// 取得Banners
        /// </summary>
        public async Task<Result> GetBanners(int country_id)
        {
            Analytics.TrackEvent("GetBanners Start");

            double timestamp = Tool.GetUnixTime();
            // Banners are requested from the v3.0 path with no digest. The timestamp is sent as
            // "time", and the country id goes in the path.
            string url = string.Format("{0}/v3.0/Banners/{1}?time={2}", AppData.ApiUrl, country_id, timestamp);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }

        public async Task<Result> LoadInfoAsync()
        {
            Analytics.TrackEvent("LoadInfoAsync Start");

            double timestamp = Tool.GetUnixTime();
            // The digest covers the app version, runtime platform, device id, device token and
            // login token in that order. Each of them is also sent as a query value, so all six
            // parts must match between the digest and the URL.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + AppData.Version + Device.RuntimePlatform + AppData.DeviceID + AppData.DeviceToken + AppData.LoginToken + "1234");
            string url = string.Format("{0}/v6.0/Init/{1}?t={2}&hash={3}&version={4}&platform={5}&device_id={6}&token={7}",
                AppData.ApiUrl,
                AppData.LoginToken,
                timestamp,
                hash,
                AppData.Version,
                Device.RuntimePlatform,
                AppData.DeviceID,
                AppData.DeviceToken);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }


        public async Task<Result> LoadUpdatePhotoAsync()
        {
            Analytics.TrackEvent("LoadUpdatePhotoAsync Start");

            double timestamp = Tool.GetUnixTime();
            // Uses the common timestamp-then-token digest, with the token in the path.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + AppData.LoginToken + "1234");

            string url = string.Format("{0}/v6.0/LoadUpdatePhoto/{1}?t={2}&hash={3}",
                AppData.ApiUrl,
                AppData.LoginToken,
                timestamp,
                hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }
        /// <summary>
        /// 確認服務條款
        /// </summary>
        public async Task<Result> UpdateContract(int version)
        {
            Analytics.TrackEvent("UpdateContract Start");

            double timestamp = Tool.GetUnixTime();
            // The contract version is hashed after the login token and also sent as "version". In
            // the query, "version" comes before "hash", but only the value order inside the digest
            // matters for its result.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + AppData.LoginToken + version.ToString() + "1234");

            string url = string.Format("{0}/v6.0/UpdateContract/{1}?t={2}&version={3}&hash={4}",
                                AppData.ApiUrl,
                                AppData.LoginToken,
                                timestamp,
                                version,
                                hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;

        }

        #region 訊息
        public async Task<Result> ReSendSMS(string phone, string token)
        {
            Analytics.TrackEvent("ReSendSMS Start");

            // This post carries no timestamp or hash. The phone number and device token are sent
            // as given, together with a fixed SMSType of "1".
            string url = AppData.ApiUrl + "/v6.0/ReSendSMS";

            JObject parameters = new JObject();
            parameters.Add(new JProperty("DeviceToken", token));
            parameters.Add(new JProperty("Phone", phone));
            parameters.Add(new JProperty("SMSType", "1"));

            StringContent body = new StringContent(parameters.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }


        /// <summary>
        /// 取得訊息
        /// </summary>
        public async Task<Result> LoadMessagesListAsync(string login_token)
        {
            Analytics.TrackEvent("LoadMessagesListAsync Start");

            double timestamp = Tool.GetUnixTime();
            // This async version reads messages from the v3.0 path, while the synchronous
            // LoadMessagesList below uses v6.0. Both build the same timestamp-then-token digest.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + login_token + "1234");

            string url = string.Format("{0}/v3.0/Messages/{1}?t={2}&hash={3}",
                             AppData.ApiUrl,
                             login_token,
                             timestamp,
                             hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }
        /// <summary>
        /// 取得訊息
        /// </summary>
        public Result LoadMessagesList(string login_token)
        {
            Analytics.TrackEvent("LoadMessagesList Start");

            double timestamp = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + login_token + "1234");

            string url = string.Format("{0}/v6.0/Messages/{1}?t={2}&hash={3}",
                             AppData.ApiUrl,
                             login_token,
                             timestamp,
                             hash);

            // Reading .Result blocks the calling thread until the response and its body have
            // arrived. A failure here arrives wrapped in an AggregateException instead of the
            // plain exception the async methods raise.
            HttpResponseMessage response = client.GetAsync(url).Result;
            string result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }

            return null;
        }


        /// <summary>
        /// v3.0 查詢後通知
        /// </summary>
        /// <param name="device_id">裝置ID</param>
        /// <param name="token">LoginToken</param>
        public void MsgReceive(string device_id, int source, string token)
        {
            Analytics.TrackEvent("MsgReceive Start");

            double timestamp = Tool.GetUnixTime();
            // The platform name is written into the digest's literal suffix and also sent as
            // platform=Android, regardless of Device.RuntimePlatform. The token goes before the
            // device id in the digest but after it in nothing else, since both are sent as
            // separate query values.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + token + device_id + "Android1234");

            string url = string.Format("{0}/v3.0/Receive?token={1}&device_id={2}&time={3}&platform=Android&hash={4}&source={5}",
                                    AppData.ApiUrl,
                                    token,
                                    device_id,
                                    timestamp,
                                    hash,
                                    source);

            // The call waits synchronously for the response and then discards it. The method
            // returns nothing, and the status code is never checked.
            var response = client.GetAsync(url).Result;
        }
        #endregion


        public async Task<Result> CheckARCInfo(Member member)
        {
            Analytics.TrackEvent("CheckARCInfo Start");

            if (member == null)
            {
                return null;
            }

            double timestamp = Tool.GetUnixTime();
            // Only the ARC number and timestamp are hashed. The country id is sent in the query
            // without being part of the digest.
            string hash = Tool.MD5Encrypt("5678" + timestamp.ToString() + member.ArcNo + "1234");


            string url = string.Format("{0}/v6.0/CheckARCInfo/?arc={1}&country_id={2}&t={3}&hash={4}",
                                                                                                        AppData.ApiUrl,
                                                                                                        member.ArcNo,
                                                                                                        member.country_id,
                                                                                                        timestamp,
                                                                                                        hash);



            StringContent body = new StringContent(JsonConvert.SerializeObject(member), System.Text.Encoding.UTF8, "application/json");

            // The lookup is a GET, so the member reaches the server only through the arc and
            // country_id query values.
            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        public async Task<Result> GetShareLink()
        {
            Analytics.TrackEvent("GetShareLink Start");

            // The googleapi paths carry no API version, timestamp or hash. The device id and login
            // token are sent in the JSON body instead.
            string url = AppData.ApiUrl + "/googleapi/GetShareLink";


            JObject parameters = new JObject();
            parameters.Add("deviceId", AppData.DeviceID);
            parameters.Add("loginToken", AppData.LoginToken);


            StringContent body = new StringContent(parameters.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");


            HttpResponseMessage response = await client.PostAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        public async Task<Result> GetShareText()
        {
            Analytics.TrackEvent("GetShareText Start");

            // Same body as GetShareLink plus the current language, which lets the server pick the
            // text to return.
            string url = AppData.ApiUrl + "/googleapi/GetShareText";


            JObject parameters = new JObject();
            parameters.Add("deviceId", AppData.DeviceID);
            parameters.Add("loginToken", AppData.LoginToken);
            parameters.Add("Language", AppData.Language);


            StringContent body = new StringContent(parameters.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");


            HttpResponseMessage response = await client.PostAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        public async Task<Result> UpdatePushTokenAsync( string p, string pushToken)
        {
            Analytics.TrackEvent("UpdatePushTokenAsync Start");

            // The login token is sent twice, in the path and in the body, alongside the device id,
            // the new push token, the language and the caller's p value, which is passed through
            // unchanged.
            string url = AppData.ApiUrl + "/v6.0/UpdatePushToken/" + AppData.LoginToken;


            JObject parameters = new JObject();
            parameters.Add("deviceId", AppData.DeviceID);
            parameters.Add("loginToken", AppData.LoginToken);
            parameters.Add("PushToken", pushToken);
            parameters.Add("Language", AppData.Language);
            parameters.Add("p", p);

            StringContent body = new StringContent(parameters.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");


            HttpResponseMessage response = await client.PostAsync(url, body);
            string result = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }
    }
}
