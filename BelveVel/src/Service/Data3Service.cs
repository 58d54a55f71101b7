/*
 * Sends the app's requests to its backend API and to two image services through one shared
 * HttpClient. Most methods sign their request the same way. They take the Unix time from
 * Tool.GetUnixTime, join it with the request's key values between the literal strings "5678" and
 * "1234", hash that text with Tool.MD5Encrypt, and send the time and the hash with the values.
 * Base URL, version, device id, push code and login token are read from the static AppData when
 * each call is made. Each method returning Result reads the body, deserializes it on a success
 * status and otherwise returns null; network errors and timeouts are not caught.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Xamarin.Forms;
using Syncfusion.XForms.TabView;
using BelveVel.Models;
using Acr.UserDialogs;
using System.Security.Cryptography;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using System.Drawing;

namespace BelveVel.Service
{
  /// <summary>
  /// The only state is the HttpClient and a public string field. Every URL and body is rebuilt from
  /// arguments and AppData on each call, so a change to AppData affects the next call made through
  /// an existing instance.
  /// </summary>
  public class Data3Service
    {
        /// <summary>
        /// Created once in the constructor and reused by every request. Its timeout and buffer
        /// limit therefore apply to all calls made through this instance.
        /// </summary>
        HttpClient client;
        public string allowCert = "3082010A0282010100A56C6AE19BF69FBC1A2D73C442C17B7ACE25F93C9A4EB2A7520CEEE91C652A0196DB9F806B341BC166E2A5F9D62D54468C0D3D31A8F08D663E2AA96B63819CD0584053D9BFD26C56222DDB5D58DFAF0637EB94DB4725968776028533149ADB33BA5B49A7963143B7CC8F7C3E8ECE97BEF5A0892A98C9B8C6E5A4EF8DB9FAEAE914F2B56B1E410143B8A3FF89A6791685AF2C2BCEAEE2AAAEA01A88DCD92A2BEE91383F68146F58348E5B38CA32969D807C29F073536B450EF2009C08024CAC550079AD692129DBBB3E5668C1EB80C70C3F68F8D6263D4A354E9A834BA12F6303A5243B60F062787FAAF48E261AEAD2474E1822686D3519068E639B7C49EC9FBB0203010001";

        public Data3Service()
        {
            // Each method logs an App Center Analytics event named after itself before doing any
            // work, as the constructor does here. The counts show how often calls start, whether
            // or not they later succeed.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Data3Service Start");
            client = new HttpClient();
            // 60000 ms is 60 seconds. A request still unfinished after that is cancelled, and the
            // awaiting GetAsync, PostAsync or PutAsync throws TaskCanceledException, which no
            // method here catches.
            client.Timeout = TimeSpan.FromMilliseconds(60000);
            // 512000 bytes is 500 KiB. A response body larger than this cannot be buffered, so a
            // call that reads the whole response fails with an exception instead of returning a
            // Result.
            client.MaxResponseContentBufferSize = 512000;
            // Every request advertises that it accepts JSON, including POST and PUT. This fits the
            // JsonConvert.DeserializeObject<Result> that each Result-returning method applies to
            // the body.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Startup call to Init2 that identifies the device and its push token. The hash covers
        /// time, version, platform, device id and device token in the same order those values
        /// appear in the query string.
        /// </summary>
        public async Task<Result> LoadInfo2Async()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadInfo2Async Start");
            // The double time becomes text twice: by + concatenation for the hash and by
            // string.Format for the URL. Both use the current culture, so the hashed time text and
            // the sent time text are the same.
            double time = Tool.GetUnixTime();
            // Example: time 1700000000, version 1.2, platform Android, device id D and token T
            // give the input "5678" + "1700000000" + "1.2" + "Android" + "D" + "T" + "1234".
            // Reordering the pieces changes the hash.
            string hash = Tool.MD5Encrypt("5678" + time + AppData.Version + Device.RuntimePlatform + AppData.DeviceID + AppData.DeviceToken + "1234");
            var url = string.Format("{0}/v3.0/Init2?t={1}&hash={2}&version={3}&platform={4}&device_id={5}&token={6}", AppData.ApiUrl, time,
                                    hash, AppData.Version, Device.RuntimePlatform, AppData.DeviceID, AppData.DeviceToken);

            var response = await client.GetAsync(url);
            // The body is read before the status is checked, so a failure response is still fully
            // downloaded; its text is simply discarded.
            var result = await response.Content.ReadAsStringAsync();
            // A non-success status returns null. A success body that is not valid JSON makes
            // DeserializeObject throw, and a body that is the literal null also yields null, so
            // callers should test for null either way.
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Init call without device id or push token. The platform goes out under the parameter
        /// name device, and the hash keeps only the first three values used by the Init2 hash:
        /// time, version and platform.
        /// </summary>
        public async Task<Result> LoadInfoAsync()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadInfoAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + AppData.Version + Device.RuntimePlatform + "1234");
            var url = string.Format("{0}/v3.0/Init?t={1}&hash={2}&version={3}&device={4}", AppData.ApiUrl,
                                      time, hash, AppData.Version, Device.RuntimePlatform);

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Member info by numeric id. Only time and member_id are hashed. Version, device, app_type
        /// and currency are read from AppData and appended without being signed.
        /// </summary>
        public async Task<Result> LoadInfoAsync(int member_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadInfoAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + member_id + "1234");
            // The URL is built by two string.Format calls joined with +. The second format starts
            // with & so it continues the first query string instead of starting a new one.
            var url = string.Format("{0}/v3.0/Info?t={1}&member_id={2}&hash={3}", AppData.ApiUrl,
                                        time, member_id, hash) + string.Format("&version={0}&device={1}&app_type={2}&currency={3}"
                                                                         , AppData.Version, Device.RuntimePlatform, AppData.AppType, AppData.Currency);
        
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Looks up info by login token, which sits in the path as Info2/{token}. The hash covers
        /// time, then the token.
        /// </summary>
        public async Task<Result> LoadInfo2Async(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadInfo2Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/Info2/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Same signing and URL shape as the string overload of LoadInfo2Async, but against the
        /// Info3 path.
        /// </summary>
        public async Task<Result> LoadInfo3Async(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadInfo3Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/Info3/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token, time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Uses the same Info3 path as LoadInfo3Async(string) and adds AppData.PromoID as promo_id.
        /// The promo id is not part of the hash; only time and token are.
        /// </summary>
        public async Task<Result> LoadInfo4Async(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadInfo4Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/Info3/{1}?promo_id={2}&t={3}&hash={4}", 
                                    AppData.ApiUrl, login_token, AppData.PromoID, time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// No hash is sent here. The message id goes in the path, and the time and
        /// AppData.LoginToken go in the query as time and token.
        /// </summary>
        public async Task<Result> LoadShardInfo(string msg_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadShardInfo Start");
            double time = Tool.GetUnixTime();
            var url = string.Format("{0}/v3.0/ShardInfo/{1}?time={2}&token={3}", AppData.ApiUrl, msg_id, 
                                    time, AppData.LoginToken);

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Banner list for a country, with no hash. The time is sent under the name time rather
        /// than t.
        /// </summary>
        public async Task<Result> GetBanners(int country_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("GetBanners Start");
            double time = Tool.GetUnixTime();
            var url = string.Format("{0}/v3.0/Banners/{1}?time={2}", AppData.ApiUrl,country_id, time);

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// The hash takes time, order id, member id, token, while the URL puts the token in the
        /// path first. Example: time 100, order 7, member 3, token K hash "5678" + "100" + "7" +
        /// "3" + "K" + "1234" = "567810073K1234".
        /// </summary>
        public async Task<Result> LoadOrderAsync(int member_id, int order_id, string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadOrderAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + order_id + member_id + login_token + "1234");
            var url = string.Format("{0}/v3.0/order/{1}?t={2}&order_id={3}&member_id={4}&hash={5}", AppData.ApiUrl, login_token,
                                                time, order_id, member_id, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Bank list for AppData.CountryId, sent as id together with the time only; no hash is
        /// computed.
        /// </summary>
        public async Task<Result> GetBankAsync()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("GetBankAsync Start");
            double time = Tool.GetUnixTime();
            var url = string.Format("{0}/v3.0/Bank?id={1}&t={2}", AppData.ApiUrl, AppData.CountryId, time);

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Info endpoint like LoadInfoAsync(int), except that the caller supplies the currency and
        /// no app_type is sent. Device and currency are appended by concatenation after the
        /// formatted part.
        /// </summary>
        public async Task<Result> LoadInfo2Async(int member_id, string currency)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadInfo2Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + member_id + "1234");
            var url = string.Format("{0}/v3.0/Info?t={1}&member_id={2}&hash={3}&version={4}", AppData.ApiUrl,
                        time, member_id, hash, AppData.Version) + "&device=" + Device.RuntimePlatform + "&currency=" + currency;

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Uses the v2.0 Info path, not v3.0. When payment_type is null, string.Format writes an
        /// empty string, so the query ends with payment_type= and no value; for example, 3 gives
        /// payment_type=3.
        /// </summary>
        public async Task<Result> LoadInfo2Async(int member_id, string currency, int? payment_type)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadInfo2Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + member_id + "1234");
            var url = string.Format("{0}/v2.0/Info?t={1}&member_id={2}&hash={3}&version={4}", AppData.ApiUrl,
                                time, member_id, hash, AppData.Version) + string.Format("&device={0}&currency={1}&payment_type={2}", 
                                                                   Device.RuntimePlatform, currency, payment_type);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Same parameters and hash as LoadInfo2Async(int, string), sent to Info3 instead of Info.
        /// </summary>
        public async Task<Result> LoadInfo3Async(int member_id, string currency)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadInfo3Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + member_id + "1234");
            var url = string.Format("{0}/v3.0/Info3?t={1}&member_id={2}&hash={3}&version={4}", AppData.ApiUrl,
                        time, member_id, hash, AppData.Version) + "&device=" + Device.RuntimePlatform + "&currency=" + currency;

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Only time and member id are hashed. Currency, promo_code and AppData.DeviceID are
        /// appended unsigned, and a null promo_code concatenates as empty text, giving promo_code=
        /// with no value.
        /// </summary>
        public async Task<Result> LoadCheckAsync(int member_id,string promo_code, string currency)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadCheckAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + member_id + "1234");
            var url = string.Format("{0}/v3.0/Check?t={1}&member_id={2}&hash={3}&version={4}", AppData.ApiUrl,
                        time, member_id, hash, AppData.Version) + "&device=" + Device.RuntimePlatform + "&currency=" + currency 
                                                           + "&promo_code=" + promo_code + "&device_id=" + AppData.DeviceID;
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Language data from the v1.0 path. The hash covers time, then the language id, which also
        /// goes in the query as id.
        /// </summary>
        public async Task<Result> LoadLangDataAsync(int lang_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadLangDataAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + lang_id + "1234");
            var url = string.Format("{0}/v1.0/Lang?id={1}&t={2}&hash={3}",
                           AppData.ApiUrl, lang_id, time, hash);

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Posts the whole Order as Newtonsoft.Json output. A null order returns null without
        /// sending anything. The hash covers only time and session fields, not any order content,
        /// so changing the order body does not change the hash.
        /// </summary>
        public async Task<Result> CreateOrderAsync(Order order)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("CreateOrderAsync Start");
            if (order == null)
                return null;

            double time = Tool.GetUnixTime();
            // Hash order: time, LoginToken, DeviceID, Version, platform. The URL lists these
            // values in another order, which does not matter; only this concatenation order
            // determines the hash.
            string hash = Tool.MD5Encrypt("5678" + time + AppData.LoginToken + AppData.DeviceID + AppData.Version + Device.RuntimePlatform + "1234");

            var url = string.Format("{0}/v3.0/Order?t={1}&hash={2}&device_id={3}&version={4}&device={5}&token={6}",
                                     AppData.ApiUrl, time, hash, AppData.DeviceID, AppData.Version, Device.RuntimePlatform,
                                     AppData.LoginToken);
            var serializedItem = JsonConvert.SerializeObject(order);
            var content = new StringContent(serializedItem, Encoding.UTF8, "application/json");

            // POST creates the order. UpdateOrderInfoAsync sends the same URL shape and body with
            // PUT.
            HttpResponseMessage response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Password reset on the v6.0 path. Time and hash travel as JSON body fields here rather
        /// than as query parameters.
        /// </summary>
        public async Task<Result> ForgetPassword(string phone,string arc_no,DateTime birthday,
                                                string device_id,int country_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("ForgetPassword Start");
            double time = Tool.GetUnixTime();
            var url = AppData.ApiUrl + "/v6.0/ForgetPassword";
            // Birthday enters the hash through DateTime's default current-culture text. The
            // JObject below stores the same value as a JSON date, so the two textual forms differ.
            // The hash order is phone, arc_no, birthday, device_id, country_id, time.
            string hash = Tool.MD5Encrypt("5678" + phone + arc_no + birthday + device_id + country_id + time + "1234");

            JObject o = new JObject();
            o.Add("phone", phone);
            o.Add("arc_no", arc_no);
            o.Add("birthday", birthday);
            o.Add("device_id", device_id);
            o.Add("country_id", country_id);
            o.Add("time", time);
            o.Add("hash", hash);
            // Formatting.None produces compact single-line JSON; the same pattern builds every
            // JObject body in this class.
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Same URL and hash as CreateOrderAsync, sent with PUT. A null order returns null before
        /// any request is made.
        /// </summary>
        public async Task<Result> UpdateOrderInfoAsync(Order order)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("UpdateOrderInfoAsync Start");
            if (order == null)
                return null;

            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + AppData.LoginToken + AppData.DeviceID + AppData.Version + Device.RuntimePlatform + "1234");

            var url = string.Format("{0}/v3.0/Order?t={1}&hash={2}&device_id={3}&version={4}&device={5}&token={6}", AppData.ApiUrl, time,
                                                            hash, AppData.DeviceID, AppData.Version, Device.RuntimePlatform, AppData.LoginToken);

            var serializedItem = JsonConvert.SerializeObject(order);
            var content = new StringContent(serializedItem, Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PutAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// v3.0 login posting credentials as JSON. The hash covers account, password, device id,
        /// push code, country, app type and time, in that order. Version, platform, promo id, push
        /// status and device model are sent but not hashed, and the time itself is not in the body.
        /// </summary>
        public async Task<Result> LoginAsync(string account, string password, string device_id, 
                                            string push_code, int country_id, int app_type)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoginAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + account + password + device_id + push_code + country_id + app_type + time + "1234");
            var url = AppData.ApiUrl + "/v3.0/Login";
            // The starting 0 never reaches the body: it is replaced by 1 when the platform service
            // reports notification registration, and by -1 otherwise.
            int push_enable_status = 0;

            // DependencyService.Get returns null when no implementation of INotificationsInterface
            // is registered for the running platform. In that case this call throws
            // NullReferenceException before any request is made.
            if (DependencyService.Get<INotificationsInterface>().registeredForNotifications())
            {
                push_enable_status = 1;
            }
            else
            {
                push_enable_status = -1;
            }

            JObject o = new JObject();
            o.Add("account", account);
            o.Add("password", password);
            o.Add("device_id", device_id);
            o.Add("push_code", push_code);
            o.Add("country_id", country_id);
            o.Add("app_type", app_type);
            o.Add("version", AppData.Version);
            o.Add("platform", Device.RuntimePlatform);
            o.Add("promo_id", AppData.PromoID);
            o.Add("push_enable_status", push_enable_status);
            // DeviceInfo.Model is the device model text from Xamarin.Essentials, sent as
            // device_version.
            o.Add("device_version", DeviceInfo.Model);
            o.Add("hash", hash);
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// v6.0 login. It differs from LoginAsync by Base64-encoding the password in the body and
        /// by not sending device_version.
        /// </summary>
        public async Task<Result> Login2Async(string account, string password, string device_id,
                                                    string push_code, int country_id, int app_type)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Login2Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + account + password + device_id + push_code + country_id + app_type + time + "1234");
            var url = AppData.ApiUrl + "/v6.0/Login";
            int push_enable_status = 0;

            if (DependencyService.Get<INotificationsInterface>().registeredForNotifications())
            {
                push_enable_status = 1;
            }
            else
            {
                push_enable_status = -1;
            }

            // The hash above was already computed from the plain password, so the hash covers the
            // plain form while the body carries the encoded form. Example: "abc" is sent as
            // "YWJj".
            password = Base64Encode(password);

            JObject o = new JObject();
            o.Add("account", account);
            o.Add("password", password);
            o.Add("device_id", device_id);
            o.Add("push_code", push_code);
            o.Add("country_id", country_id);
            o.Add("app_type", app_type);
            o.Add("version", AppData.Version);
            o.Add("platform", Device.RuntimePlatform);
            o.Add("promo_id", AppData.PromoID);
            o.Add("push_enable_status", push_enable_status);
            o.Add("hash", hash);
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Converts the text to UTF-8 bytes, then to standard Base64. Example: "abc" (3 bytes)
        /// becomes "YWJj" (4 characters), and every 3 bytes become 4 characters. A null argument
        /// makes GetBytes throw ArgumentNullException.
        /// </summary>
        public string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Same body fields and hash as LoginAsync, including the plain password and
        /// device_version, sent to the FastLogin path instead of Login.
        /// </summary>
        public async Task<Result> FastLoginAsync(string account, string password, string device_id,string push_code,
                                                            int country_id,int app_type)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("FastLoginAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + account + password + device_id + push_code + country_id + app_type 
                                          + time + "1234");
            var url = AppData.ApiUrl + "/v3.0/FastLogin";
            int push_enable_status = 0;

            if (DependencyService.Get<INotificationsInterface>().registeredForNotifications())
            {
                push_enable_status = 1;
            }
            else
            {
                push_enable_status = -1;
            }


            JObject o = new JObject();
            o.Add("account", account);
            o.Add("password", password);
            o.Add("device_id", device_id);
            o.Add("push_code", push_code);
            o.Add("country_id", country_id);
            o.Add("app_type", app_type);
            o.Add("version", AppData.Version);
            o.Add("platform", Device.RuntimePlatform);
            o.Add("promo_id", AppData.PromoID);
            o.Add("push_enable_status", push_enable_status);
            o.Add("device_version", DeviceInfo.Model);
            o.Add("hash", hash);
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Registers a device's push code. The hash order is device id, push code, time, platform,
        /// culture name. The country_id in the body comes from AppData.CountryId and is not hashed.
        /// </summary>
        public async Task<Result> RegisterTokenAsync(string device_id, string push_code,string culture_name)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("RegisterTokenAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + device_id + push_code + time + Device.RuntimePlatform + culture_name + "1234");
            var url = AppData.ApiUrl + "/v3.0/RegisterToken";
            
            JObject o = new JObject();
            o.Add("device_id", device_id);
            o.Add("push_code", push_code);
            o.Add("culture_name", culture_name);
            o.Add("country_id", AppData.CountryId);
            o.Add("platform", Device.RuntimePlatform);
            o.Add("hash", hash);
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// The caller supplies the token and version instead of AppData. All six values, including
        /// the time, go into the body. The hash order is memberid, recipientid, token, time,
        /// version.
        /// </summary>
        public async Task<Result> DelRecipientAsync(int memberid, int recipientid,string token,string version)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("DelRecipientAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + memberid + recipientid + token + time + version + "1234");
            var url = AppData.ApiUrl + "/v3.0/DelRecipient";

            JObject o = new JObject();
            o.Add("memberid", memberid);
            o.Add("recipientid", recipientid);
            o.Add("token", token);
            o.Add("time", time);
            o.Add("version", version);
            o.Add("hash", hash);
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Hash order: arc_no, password, phone1, phone2, device_id, country_id, time. The body
        /// repeats each of these values plus the hash, with the password in plain form.
        /// </summary>
        public async Task<Result> ChangePhoneAsync(string arc_no, string password, string phone1, string phone2,
                                                   string device_id, int country_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("ChangePhoneAsync Start");
            double time = Tool.GetUnixTime();
            var url = AppData.ApiUrl + "/v3.0/ChangePhone";
            string hash = Tool.MD5Encrypt("5678" + arc_no + password + phone1 + phone2 + device_id + country_id + time + "1234");

            

            JObject o = new JObject();
            o.Add("arc_no",arc_no);
            o.Add("password",password);
            o.Add("phone1",phone1);
            o.Add("phone2",phone2);
            o.Add("device_id", device_id);
            o.Add("country_id",country_id);
            o.Add("time",time);
            o.Add("hash",hash);
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// SMS code check. country_id goes into the body but not into the hash, which covers
        /// smscode, token, sms_type, device_id and time.
        /// </summary>
        public async Task<Result> VerifyAsync(string smscode, string token, int sms_type, string device_id,
                                                   int country_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("VerifyAsync Start");
            double time = Tool.GetUnixTime();
            var url = AppData.ApiUrl + "/v3.0/Verify";
            string hash = Tool.MD5Encrypt("5678" + smscode + token + sms_type + device_id +  time + "1234");

            JObject o = new JObject();
            o.Add("smscode",smscode);
            o.Add("token",token);
            o.Add("sms_type",sms_type);
            o.Add("device_id", device_id);
            o.Add("time",time);
            o.Add("country_id", country_id);
            o.Add("hash",hash);

            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Hash order: old phone, new phone, token, device id, country id, time. The order of
        /// fields in the JSON body does not affect the hash.
        /// </summary>
        public async Task<Result> UpdatePhoneAsync(string old_phone, string new_phone, 
                                                   string token, string device_id, int country_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("UpdatePhoneAsync Start");
            double time = Tool.GetUnixTime();
            var url = AppData.ApiUrl + "/v3.0/UpdatePhone";
            string hash = Tool.MD5Encrypt("5678"+ old_phone+new_phone+ token +  device_id + country_id + time + "1234");
            

            JObject o = new JObject();
            o.Add("old_phone",old_phone);
            o.Add("new_phone",new_phone);
            o.Add("token",token);
            o.Add("device_id", device_id);
            o.Add("time",time);
            o.Add("country_id",country_id);
            o.Add("hash",hash);

            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Here the payment type comes before the time in the hash (payment_type, time, token),
        /// unlike most list calls, which start with the time. Example: type 2, time 100, token K
        /// hash "56782100K1234".
        /// </summary>
        public async Task<Result> LoadRecipient2ListAsync(int payment_type,string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadRecipient2ListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + payment_type + time + login_token  + "1234");
            var url = string.Format("{0}/v3.0/Recipient2/{1}?payment_type={2}&t={3}&hash={4}", AppData.ApiUrl, login_token,
                                        payment_type, time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// First of several list calls that put the token in the path and hash time then token;
        /// only the path segment differs. Example: time 100, token K hash "5678100K1234".
        /// </summary>
        public async Task<Result> LoadMessagesListAsync(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadMessagesListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/Messages/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Gift list, signed and shaped like LoadMessagesListAsync on the Gifts path.
        /// </summary>
        public async Task<Result> LoadGiftsListAsync(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadGiftsListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/Gifts/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Point list, signed like LoadMessagesListAsync on the Point path.
        /// </summary>
        public async Task<Result> LoadPointListAsync(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadPointListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/Point/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

       

        /// <summary>
        /// Point2 list, using the same time-then-token signing as LoadPointListAsync.
        /// </summary>
        public async Task<Result> LoadPoint2ListAsync(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadPoint2ListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/Point2/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Posts the RecipientUser as JSON, with the hash built from user.login_token. Unlike most
        /// calls, the version segment of the path comes from AppData.ApiVersion, so the endpoint
        /// changes with that setting. A null user returns null.
        /// </summary>
        public async Task<Result> AddRecipient2Async(RecipientUser user)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("AddRecipient2Async Start");
            if (user == null)
                return null;
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + user.login_token + "1234");
            var url = string.Format("{0}/{1}/Recipient2?t={2}&hash={3}", AppData.ApiUrl, AppData.ApiVersion, time, hash);
            var serializedItem = JsonConvert.SerializeObject(user);
            var content = new StringContent(serializedItem, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Same body and hash as AddRecipient2Async but with a fixed v3.0 CheckRecipient2 path. A
        /// null user returns null without a request.
        /// </summary>
        public async Task<Result> CheckRecipient2Async(RecipientUser user)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("CheckRecipient2Async Start");
            if (user == null)
                return null;
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + user.login_token + "1234");
            var url = string.Format("{0}/v3.0/CheckRecipient2?t={1}&hash={2}", AppData.ApiUrl, time, hash);
            var serializedItem = JsonConvert.SerializeObject(user);
            var content = new StringContent(serializedItem, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// The device id goes in the path and first in the hash. Hash order: device id, currency,
        /// time.
        /// </summary>
        public async Task<Result> LoadRateAsync(string currency)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadRateAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + AppData.DeviceID + currency + time + "1234");
            var url = string.Format("{0}/v3.0/Rate/{1}?currency={2}&time={3}&hash={4}", AppData.ApiUrl, AppData.DeviceID, currency, 
                                                   time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Sends the recipient id in the query. Hash order: time, then recipient id.
        /// </summary>
        public async Task<Result> CheckQuickRecipient2Async(int recipient_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("CheckQuickRecipient2Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + recipient_id + "1234");
            var url = string.Format("{0}/v3.0/CheckQuickRecipient2?recipient_id={1}&t={2}&hash={3}", 
                                                AppData.ApiUrl,recipient_id, time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Sent as GET with the same query shape and signing as CheckQuickRecipient2Async, to the
        /// UpdateQuickRecipient2 path.
        /// </summary>
        public async Task<Result> UpdateQuickRecipient2Async(int recipient_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("UpdateQuickRecipient2Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + recipient_id + "1234");
            var url = string.Format("{0}/v3.0/UpdateQuickRecipient2?recipient_id={1}&t={2}&hash={3}",
                                                AppData.ApiUrl, recipient_id, time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// AppData.LoginToken goes in the path but is not hashed; the hash covers time and
        /// recipient id only.
        /// </summary>
        public async Task<Result> FixRecipientName3Async(int recipient_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("FixRecipientName3Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + recipient_id + "1234");
            var url = string.Format("{0}/v3.0/UpdateFixName3/{1}?id={2}&t={3}&hash={4}", 
                                    AppData.ApiUrl, AppData.LoginToken, recipient_id, time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// GET to UpdateOrderName with the order id and no body. UpdateOrderAsync posts to this
        /// same URL with an order body.
        /// </summary>
        public async Task<Result> FixOrderNameAsync(int order_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("FixOrderNameAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + order_id + "1234");
            var url = string.Format("{0}/v3.0/UpdateOrderName/{1}?id={2}&t={3}&hash={4}",
                                    AppData.ApiUrl, AppData.LoginToken, order_id, time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Requires a non-null order, because order.id is read for both the hash and the URL. The
        /// whole order is then posted as JSON to the UpdateOrderName path.
        /// </summary>
        public async Task<Result> UpdateOrderAsync(Order order)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("UpdateOrderAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + order.id + "1234");
            var url = string.Format("{0}/v3.0/UpdateOrderName/{1}?id={2}&t={3}&hash={4}",
                                    AppData.ApiUrl, AppData.LoginToken, order.id, time, hash);
            var response = await client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(order), Encoding.UTF8, "application/json"));
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Hash order: payment_type, iremit_id, payment_level_1, time. The URL carries the same
        /// four values plus the hash.
        /// </summary>
        public async Task<Result> CheckIRemitIDAsync(int payment_type, string iremit_id,int payment_level_1)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("CheckIRemitIDAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + payment_type + iremit_id + payment_level_1 + time + "1234");
            var url = string.Format("{0}/v3.0/ValidateIRemitID?payment_type={1}&iremit_id={2}&payment_level_1={3}&time={4}&hash={5}",
                                                    AppData.ApiUrl, payment_type, iremit_id, payment_level_1, time, hash);

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Hash order: PRN number, then time. The time is sent as time rather than t.
        /// </summary>
        public async Task<Result> GetPRNAmountAsync(string prnNo)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("GetPRNAmountAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + prnNo + time + "1234");
            var url = string.Format("{0}/v3.0/GetPRNAmount?prnNo={1}&time={2}&hash={3}",
                                                    AppData.ApiUrl, prnNo, time, hash);

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// The response is neither read nor checked, so a failure status goes unnoticed, but
        /// network errors and timeouts still propagate from the await. Android is fixed in both the
        /// platform parameter and the trailing hash literal, and source is sent without being
        /// hashed.
        /// </summary>
        public async Task MsgClick(string device_id, int source, string token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("MsgClick Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + token + device_id + "Android1234");
            var url = string.Format("{0}/v3.0/Click?token={1}&device_id={2}&time={3}&platform=Android&hash={4}&source={5}",
                                                    AppData.ApiUrl,token,device_id, time,hash,source);
            await client.GetAsync(url);
        }

        /// <summary>
        /// Same as MsgClick but sent to the Receive path, with the same Android-fixed hash literal
        /// and ignored response.
        /// </summary>
        public async Task MsgReceive(string device_id, int source, string token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("MsgReceive Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + token + device_id + "Android1234");
            var url = string.Format("{0}/v3.0/Receive?token={1}&device_id={2}&time={3}&platform=Android&hash={4}&source={5}",
                                                    AppData.ApiUrl, token, device_id, time, hash, source);
            await client.GetAsync(url);
        }

        /// <summary>
        /// MsgClick with IOS in both the platform parameter and the trailing hash literal
        /// "IOS1234".
        /// </summary>
        public async Task IOSMsgClick(string device_id, int source, string token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("IOSMsgClick Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + token + device_id + "IOS1234");
            var url = string.Format("{0}/v3.0/Click?token={1}&device_id={2}&time={3}&platform=IOS&hash={4}&source={5}",
                                                    AppData.ApiUrl, token, device_id, time, hash, source);
            await client.GetAsync(url);
        }

        /// <summary>
        /// Hash order: device id, login token, promo id, time. As in MsgClick, the response is not
        /// examined.
        /// </summary>
        public async Task PromoClick(int promo_id,string device_id,string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PromoClick Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + device_id + login_token + promo_id + time + "1234");
            var url = string.Format("{0}/v3.0/Promo?login_token={1}&promo_id={2}&device_id={3}&time={4}&hash={5}",
                                                    AppData.ApiUrl, login_token, promo_id, device_id, time, hash);
            await client.GetAsync(url);
        }

        /// <summary>
        /// This is the call here that uses HttpCompletionOption.ResponseHeadersRead. GetAsync
        /// completes once the headers arrive, and the body is downloaded by ReadAsStringAsync on
        /// the next line.
        /// </summary>
        public async Task<Result> LoadDiscountListAsync(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadDiscountListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/Discount/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                                     time, hash);
            var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// member_discount_id is sent as id but is not hashed; the hash covers time and token only.
        /// </summary>
        public async Task<Result> CheckDiscountAsync(string login_token,int member_discount_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("CheckDiscountAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/CheckDiscount/{1}?t={2}&hash={3}&id={4}", AppData.ApiUrl, login_token,
                                     time, hash, member_discount_id);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Changes the caller's Member in place, then posts it. It fills device, version and push
        /// fields, uploads or verifies the three ARC images through AzureService, and moves two
        /// dates to midnight. The member JSON then goes to v3.0 Register with no time or hash.
        /// </summary>
        public async Task<Result> RegisterAsync(Member member)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("RegisterAsync Start");
            if (member == null)
                return null;
            int push_enable_status = 0;

            if (DependencyService.Get<INotificationsInterface>().registeredForNotifications())
            {
                push_enable_status = 1;
            }
            else
            {
                push_enable_status = -1;
            }

            // Device fields come from Xamarin.Essentials when the call is made. MemberVersion is
            // always set to 2, overwriting whatever the caller had.
            member.Version = AppInfo.VersionString;
            member.device = DeviceInfo.Model;
            member.manufacturer = DeviceInfo.Manufacturer;
            member.deviceName = DeviceInfo.Name;
            member.MemberVersion = 2;
            member.deviceVersion = DeviceInfo.VersionString;
            member.PushToken = AppData.PushCode;
            member.PushEnableStatus = push_enable_status;

            // One AzureService instance serves all three image steps below, and they run one after
            // another.
            AzureService azure = new AzureService();

            // When image bytes exist, a new blob name is made, the bytes are uploaded, and then
            // they are cleared so the JSON body does not carry them. Example: ArcNo A1 gives
            // A1_<new guid>_front.jpg.
            if (member.ARCFrontImage != null)
            {
                member.ARCFrontImageUrl = member.ArcNo + "_"
                                          + Guid.NewGuid().ToString() + "_front.jpg";

                MemoryStream stream = new MemoryStream(member.ARCFrontImage);
                long lenth = stream.Length;

                // A false upload result leads to ErrorHelper.ThrowImageError; the bytes are only
                // cleared after that call returns.
                var b = await azure.UploadImageAsync(stream, member.ARCFrontImageUrl);

                if (b == false)
                {
                    ErrorHelper.ThrowImageError();
                }
                member.ARCFrontImage = null;
            }
            else
            {
                // With no new bytes, the URL already on the member is checked in storage instead.
                // If no such image is found, the URL is cleared before ErrorHelper.ThrowImageError
                // is called.
                var b = await azure.CheckImageIsExist(member.ARCFrontImageUrl);
                if (b == false)
                {
                    member.ARCFrontImageUrl = null;
                    ErrorHelper.ThrowImageError();
                }
            }

            // Back image: the same upload-or-verify pattern, with the suffix _back.jpg.
            if (member.ARCBackImage != null)
            {
                member.ARCBackImageUrl = member.ArcNo + "_"
                                         + Guid.NewGuid().ToString() + "_back.jpg";

                MemoryStream stream = new MemoryStream(member.ARCBackImage);
                long lenth = stream.Length;

                var b = await azure.UploadImageAsync(stream, member.ARCBackImageUrl);
                if (b == false)
                {
                    ErrorHelper.ThrowImageError();
                }
                member.ARCBackImage = null;
            }
            else
            {
                var b = await azure.CheckImageIsExist(member.ARCBackImageUrl);
                if (b == false)
                {
                    member.ARCBackImageUrl = null;
                    ErrorHelper.ThrowImageError();
                }
            }

            // Image of the card held by its owner: the same pattern, with the suffix _people.jpg.
            if (member.ARCAndPeopleImage != null)
            {
                member.ARCAndPeopleImageUrl = member.ArcNo + "_"
                                              + Guid.NewGuid().ToString() + "_people.jpg";

                MemoryStream stream = new MemoryStream(member.ARCAndPeopleImage);
                long lenth = stream.Length;

                var b = await azure.UploadImageAsync(stream, member.ARCAndPeopleImageUrl);

                if (b == false)
                {
                    ErrorHelper.ThrowImageError();
                }
                
                member.ARCAndPeopleImage = null;
            }
            else
            {
                var b = await azure.CheckImageIsExist(member.ARCAndPeopleImageUrl);

                if (b == false)
                {
                    member.ARCAndPeopleImageUrl = null;
                    ErrorHelper.ThrowImageError();
                }
            }
        
            // Moves a date with a nonzero hour forward to the following midnight, keeping minutes
            // and seconds. Examples: 16:00 plus 8 hours is 00:00 the next day; 05:00 plus 24 - 5 =
            // 19 hours is also 00:00; 05:30 ends at 00:30. Hour 0 stays unchanged.
            if (member.ArcExpire.Hour > 0)
            {
                if (member.ArcExpire.Hour == 16)
                {
                    member.ArcExpire = member.ArcExpire.AddHours(8);
                }
                else
                {
                    member.ArcExpire = member.ArcExpire.AddHours(24 - member.ArcExpire.Hour);
                }
            }
        
            // Same midnight rounding applied to BirthDay. Example: 23:00 moves forward 1 hour to
            // 00:00 the next day.
            if (member.BirthDay.Hour > 0)
            {
                if (member.BirthDay.Hour == 16)
                {
                    member.BirthDay = member.BirthDay.AddHours(8);
                }
                else
                {
                    member.BirthDay = member.BirthDay.AddHours(24 - member.BirthDay.Hour);
                }
            }
        
            // The member JSON now holds the image URLs and null image bytes.
            var url =  AppData.ApiUrl + "/v3.0/Register";
            var serializedItem = JsonConvert.SerializeObject(member);
            var content = new StringContent(serializedItem, Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }


        /// <summary>
        /// Repeats every step of RegisterAsync but posts to v6.0 Register. The two methods share no
        /// code, so a change to the image or date handling must be made in both.
        /// </summary>
        public async Task<Result> Register2Async(Member member)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Register2Async Start");
            if (member == null)
                return null;
            int push_enable_status = 0;

            if (DependencyService.Get<INotificationsInterface>().registeredForNotifications())
            {
                push_enable_status = 1;
            }
            else
            {
                push_enable_status = -1;
            }

            member.Version = AppInfo.VersionString;
            member.device = DeviceInfo.Model;
            member.manufacturer = DeviceInfo.Manufacturer;
            member.deviceName = DeviceInfo.Name;
            member.MemberVersion = 2;
            member.deviceVersion = DeviceInfo.VersionString;
            member.PushToken = AppData.PushCode;
            member.PushEnableStatus = push_enable_status;

            AzureService azure = new AzureService();

            // Same front-image upload-or-verify step as in RegisterAsync, with the same naming
            // scheme.
            if (member.ARCFrontImage != null)
            {
                member.ARCFrontImageUrl = member.ArcNo + "_"
                                          + Guid.NewGuid().ToString() + "_front.jpg";

                MemoryStream stream = new MemoryStream(member.ARCFrontImage);
                long lenth = stream.Length;

                var b = await azure.UploadImageAsync(stream, member.ARCFrontImageUrl);

                if (b == false)
                {
                    ErrorHelper.ThrowImageError();
                }
                member.ARCFrontImage = null;
            }
            else
            {
                var b = await azure.CheckImageIsExist(member.ARCFrontImageUrl);
                if (b == false)
                {
                    member.ARCFrontImageUrl = null;
                    ErrorHelper.ThrowImageError();
                }
            }

            if (member.ARCBackImage != null)
            {
                member.ARCBackImageUrl = member.ArcNo + "_"
                                         + Guid.NewGuid().ToString() + "_back.jpg";

                MemoryStream stream = new MemoryStream(member.ARCBackImage);
                long lenth = stream.Length;

                var b = await azure.UploadImageAsync(stream, member.ARCBackImageUrl);
                if (b == false)
                {
                    ErrorHelper.ThrowImageError();
                }
                member.ARCBackImage = null;
            }
            else
            {
                var b = await azure.CheckImageIsExist(member.ARCBackImageUrl);
                if (b == false)
                {
                    member.ARCBackImageUrl = null;
                    ErrorHelper.ThrowImageError();
                }
            }

            if (member.ARCAndPeopleImage != null)
            {
                member.ARCAndPeopleImageUrl = member.ArcNo + "_"
                                              + Guid.NewGuid().ToString() + "_people.jpg";

                MemoryStream stream = new MemoryStream(member.ARCAndPeopleImage);
                long lenth = stream.Length;

                var b = await azure.UploadImageAsync(stream, member.ARCAndPeopleImageUrl);

                if (b == false)
                {
                    ErrorHelper.ThrowImageError();
                }

                member.ARCAndPeopleImage = null;
            }
            else
            {
                var b = await azure.CheckImageIsExist(member.ARCAndPeopleImageUrl);

                if (b == false)
                {
                    member.ARCAndPeopleImageUrl = null;
                    ErrorHelper.ThrowImageError();
                }
            }

            // Same midnight rounding as RegisterAsync. Example: an ArcExpire at 10:00 moves 14
            // hours forward to the next midnight.
            if (member.ArcExpire.Hour > 0)
            {
                if (member.ArcExpire.Hour == 16)
                {
                    member.ArcExpire = member.ArcExpire.AddHours(8);
                }
                else
                {
                    member.ArcExpire = member.ArcExpire.AddHours(24 - member.ArcExpire.Hour);
                }
            }

            if (member.BirthDay.Hour > 0)
            {
                if (member.BirthDay.Hour == 16)
                {
                    member.BirthDay = member.BirthDay.AddHours(8);
                }
                else
                {
                    member.BirthDay = member.BirthDay.AddHours(24 - member.BirthDay.Hour);
                }
            }

            // v6.0 Register path. The member is posted without a time or hash, as in
            // RegisterAsync.
            var url = AppData.ApiUrl + "/v6.0/Register";
            var serializedItem = JsonConvert.SerializeObject(member);
            var content = new StringContent(serializedItem, Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Sends both ARC images as Base64 with AppData.DeviceID and AppData.Language to the
        /// googleapi path. Both byte arrays must be non-null: Convert.ToBase64String throws
        /// ArgumentNullException on null, and a null member throws NullReferenceException.
        /// </summary>
        public async Task<Result> ScanARCAsync(Member member)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("ScanARCAsync Start");
            var url = AppData.ApiUrl + "/googleapi/GetARCInfo";
            var front = Convert.ToBase64String(member.ARCFrontImage);
            var back = Convert.ToBase64String(member.ARCBackImage);

            JObject o = new JObject();
            o.Add("front",front);
            o.Add("back",back);
            o.Add("device_id",AppData.DeviceID);
            o.Add("language",AppData.Language);
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Posts the image as Base64 to AppData.OpenCVUrl, a separate base URL from AppData.ApiUrl,
        /// with no time or hash. Base64 makes the payload about a third larger: 300000 bytes become
        /// 400000 characters.
        /// </summary>
        public async Task<Result> CheckFaceMaskByByteAsync(byte[] image)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("CheckFaceMaskByByteAsync Start");
            var url = AppData.OpenCVUrl + "/CheckARCPhoto";
            var base64 = Convert.ToBase64String(image);

            JObject o = new JObject();
            o.Add("image", base64);
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Sends the image address instead of image bytes to the OpenCV base URL. The parameter url
        /// is the image address, while apiUrl is the endpoint.
        /// </summary>
        public async Task<Result> CheckFaceMaskByUrlAsync(string url)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("CheckFaceMaskByUrlAsync Start");
            var apiUrl = AppData.OpenCVUrl + "/CheckARCPhotoByURL";

            JObject o = new JObject();
            o.Add("url", url);
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(apiUrl, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Returns the MD5 digest of the bytes in Base64. The digest is always 16 bytes, which
        /// becomes 24 characters ending in ==. A null array makes ComputeHash throw
        /// ArgumentNullException.
        /// </summary>
        public string GetMD5(byte[] bytes)
        {
            MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
            byte[] retVal = md5CryptoServiceProvider.ComputeHash(bytes);
            return Convert.ToBase64String(retVal);
        }
        
        /// <summary>
        /// msg_id and msg_type are sent as id and type, but only time and token are hashed.
        /// </summary>
        public async Task<Result> ReadMessageAsync(string login_token,int msg_type,int msg_id)
        
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("ReadMessageAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token  + "1234");
            var url = string.Format("{0}/v3.0/ReadMessage/{1}?t={2}&hash={3}&id={4}&type={5}", AppData.ApiUrl, login_token,
                                        time, hash,msg_id,msg_type);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// The gift id follows the token in the hash (time, token, id). Example: time 100, token K,
        /// id 5 hash "5678100K51234".
        /// </summary>
        public async Task<Result> ExchangeGiftAsync(string login_token,
                                                    int id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("ExchangeGiftAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time  + login_token+id + "1234");
            var url = string.Format("{0}/v3.0/ExchangeGift/{1}?t={2}&hash={3}&id={4}", AppData.ApiUrl, login_token,
                                        time, hash,id);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Same signing as LoadRecipient2ListAsync (payment type, time, token), sent to the
        /// Recipient3 path.
        /// </summary>
        public async Task<Result> LoadRecipient3ListAsync(int payment_type,string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadRecipient3ListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + payment_type  + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/Recipient3/{1}?payment_type={2}&t={3}&hash={4}", AppData.ApiUrl, login_token,
                                        payment_type, time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Like AddRecipient2Async, but the path uses a fixed v3.0 segment instead of
        /// AppData.ApiVersion. A null user returns null.
        /// </summary>
        public async Task<Result> AddRecipient3Async(RecipientUser user)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("AddRecipient3Async Start");
            if (user == null)
                return null;
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + user.login_token + "1234");
            var url = string.Format("{0}/v3.0/Recipient3?t={1}&hash={2}", AppData.ApiUrl, time, hash);
            var serializedItem = JsonConvert.SerializeObject(user);
            var content = new StringContent(serializedItem, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Unlike LoadRateAsync, the device id goes in the query as device and comes last in the
        /// hash. Hash order: currency, time, device id.
        /// </summary>
        public async Task<Result> LoadRate2Async(string currency)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadRate2Async Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + currency + time  + AppData.DeviceID + "1234");
            // The format string is split into two literals joined with +, so placeholders {3} and
            // {4} in the second literal still take the time and the hash.
            var url = string.Format("{0}/v3.0/Rate2?currency={1}&device={2}" 
                                   + "&time={3}&hash={4}", AppData.ApiUrl, currency,AppData.DeviceID,time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// v1.0 QR code request. It sends only the value no, with no time or hash.
        /// </summary>
        public async Task<Result> GetQRCodeImage(string no)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("GetQRCodeImage Start");
            double time = Tool.GetUnixTime();
            var url = AppData.ApiUrl + "/v1.0/QRCodeAccount?no=" + no;
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                    return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Builds its hash differently from the other methods: "1234", token, id, time, then
        /// "56780". The literals sit in swapped positions and the trailing one ends in 0, so
        /// copying another method's hash line here would change the result.
        /// </summary>
        public async Task<Result> NoShowMessage(int id,string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("NoShowMessage Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("1234" + login_token + id + time + "56780");
            var url = string.Format("{0}/v3.0/NoShowMessage/{1}?id={2}&t={3}&hash={4}", AppData.ApiUrl, login_token,
                                        id, time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Reports which registration page a device reached. country_id is filled from
        /// AppData.Language and device_version from DeviceInfo.Model. Only time and device id are
        /// hashed.
        /// </summary>
        public async Task<Result> SaveDeviceRegisterInfo(int pageIndex)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("SaveDeviceRegisterInfo Start");
            double time = Tool.GetUnixTime();
            string deviceId = AppData.DeviceID;
            int countryId=AppData.Language;
            string hash = Tool.MD5Encrypt("5678" + time + deviceId +  "1234");
            string model = DeviceInfo.Model;
            var url = string.Format("{0}/v3.0/SaveDeviceRegisterInfo/?t={1}&hash={2}&device_id={3}&country_id={4}&device_version={5}&page_index={6}", 
                                        AppData.ApiUrl, time, hash, deviceId, countryId, model, pageIndex);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Same signing as LoadLangDataAsync (time, then language id), sent to the v1.0
        /// LoadDefaultBanner path.
        /// </summary>
        public async Task<Result> LoadDefaultBanner(int lang_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadDefaultBanner Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + lang_id + "1234");
            var url = string.Format("{0}/v1.0/LoadDefaultBanner?id={1}&t={2}&hash={3}",
                            AppData.ApiUrl, lang_id, time, hash);

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Posts AppData.DeviceID and AppData.LoginToken under the camel-case names deviceId and
        /// loginToken, with no time or hash.
        /// </summary>
        public async Task<Result> GetInviteCode()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("GetInviteCode Start");

            var url = AppData.ApiUrl + "/v3.0/GetInviteCode";
            JObject o = new JObject();
            o.Add("deviceId", AppData.DeviceID);
            o.Add("loginToken", AppData.LoginToken);
            var content = new StringContent(o.ToString(Formatting.None), Encoding.UTF8, "application/json");

            var response = await client.PostAsync(url, content);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Unread-message summary, signed like LoadMessagesListAsync on the MessageUnReadInfo path.
        /// </summary>
        public async Task<Result> LoadMessageUnreadInfoAsync(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadMessageUnreadInfoAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/MessageUnReadInfo/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Personal message list, using the same time-then-token signing on the PersonalMsg path.
        /// </summary>
        public async Task<Result> LoadPersonalMsgListAsync(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadPersonalMsgListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/PersonalMsg/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Push message list, using the same time-then-token signing on the PushMsg path.
        /// </summary>
        public async Task<Result> LoadPushMsgListAsync(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadPushMsgListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/PushMsg/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Active message list, using the same time-then-token signing on the ActiveMsg path.
        /// </summary>
        public async Task<Result> LoadActiveMsgListAsync(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadActiveMsgListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/ActiveMsg/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Menu icon list, using the same time-then-token signing on the MenuIconList path.
        /// </summary>
        public async Task<Result> LoadMeunIconListAsync(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadMeunIconListAsync Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/MenuIconList/{1}?t={2}&hash={3}", AppData.ApiUrl, login_token,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Question-and-answer address for a country. Hash order: time, then country id.
        /// </summary>
        public async Task<Result> LoadQandAUrl(int country_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadQandAUrl Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + country_id + "1234");
            var url = string.Format("{0}/v3.0/GetQandAUrl?country_id={1}&t={2}&hash={3}", AppData.ApiUrl, country_id,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Customer address for a country, using the same signing as LoadQandAUrl on the
        /// GetCustomerUrl path.
        /// </summary>
        public async Task<Result> LoadCustomerUrl(int country_id)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadCustomerUrl Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + country_id + "1234");
            var url = string.Format("{0}/v3.0/GetCustomerUrl?country_id={1}&t={2}&hash={3}", AppData.ApiUrl, country_id,
                                        time, hash);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// The request carries only the token and the time, as token and time parameters, on the
        /// ShardDefaultInfo path.
        /// </summary>
        public async Task<Result> LoadShareDefaultData(string login_token)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("LoadShareDefaultData Start");
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + login_token + "1234");
            var url = string.Format("{0}/v3.0/ShardDefaultInfo?token={1}&time={2}", AppData.ApiUrl, login_token,
                                        time);
            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        /// <summary>
        /// Gift banner list for a country with no hash, shaped like GetBanners. This is the only
        /// method here that logs no App Center event.
        /// </summary>
        public async Task<Result> GetGiftBanners(int country_id)
        {
            double time = Tool.GetUnixTime();
            var url = string.Format("{0}/v3.0/GiftBanners/{1}?time={2}", AppData.ApiUrl, country_id, time);

            var response = await client.GetAsync(url);
            var result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }
    }
}
