/*
 * Wraps the app's HTTP calls to its backend API, each method building one request, sending it and
 * turning the JSON reply into a Result (or a JObject for the real-rate call). Most requests carry
 * a Unix time from Tool.GetUnixTime and an MD5 hash from Tool.MD5Encrypt over that time and some
 * request fields, placed between two fixed strings, so the server can rebuild and compare it. The
 * base URL, API version, app version, app type and login token come from the static AppData class.
 * Every method logs an App Center event on entry. A non-success HTTP status yields null; most
 * methods let transport exceptions reach the caller.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelveVel.Models;
using RestSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace BelveVel.Service
{
    /// <summary>
    /// One instance owns one HttpClient, configured once in the constructor and reused by every
    /// call except Register2Async, which builds its own RestSharp client.
    /// </summary>
    public class DataService
    {
        /// <summary>
        /// Shared by all methods of this instance, so its timeout, buffer limit and Accept header
        /// apply to every HttpClient request made here.
        /// </summary>
        HttpClient client;

        public string allowCert = "3082010A0282010100A56C6AE19BF69FBC1A2D73C442C17B7ACE25F93C9A4EB2A7520CEEE91C652A0196DB9F806B341BC166E2A5F9D62D54468C0D3D31A8F08D663E2AA96B63819CD0584053D9BFD26C56222DDB5D58DFAF0637EB94DB4725968776028533149ADB33BA5B49A7963143B7CC8F7C3E8ECE97BEF5A0892A98C9B8C6E5A4EF8DB9FAEAE914F2B56B1E410143B8A3FF89A6791685AF2C2BCEAEE2AAAEA01A88DCD92A2BEE91383F68146F58348E5B38CA32969D807C29F073536B450EF2009C08024CAC550079AD692129DBBB3E5668C1EB80C70C3F68F8D6263D4A354E9A834BA12F6303A5243B60F062787FAAF48E261AEAD2474E1822686D3519068E639B7C49EC9FBB0203010001";


        /// <summary>
        /// Sets up the shared client before any request goes out; default headers are only changed
        /// here, before the client is used, and later changes should also stay here.
        /// </summary>
        public DataService()
        {
            Analytics.TrackEvent("DataService Start");
            client = new HttpClient();
            // 60000 ms is a 60 second limit per request; when it runs out the awaited call throws
            // a TaskCanceledException instead of returning null.
            client.Timeout = TimeSpan.FromMilliseconds(60000);
            // Caps buffered response bodies at 512000 bytes (500 KiB); a larger reply makes the
            // read throw an HttpRequestException, so large payloads need this raised.
            client.MaxResponseContentBufferSize = 512000;
            // Adds the Accept header to every request sent by this client, so the methods don't
            // set it one by one.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        }

        /// <summary>
        /// Loads a certificate from the given file path and returns its public key as a hexadecimal
        /// string; the file must exist and hold a readable certificate, or CreateFromCertFile
        /// throws.
        /// </summary>
        private static string GetPubKey(string certFile)
        {
            X509Certificate Ca = X509Certificate.CreateFromCertFile(certFile);
            return Ca.GetPublicKeyString();
        }
      
        /// <summary>
        /// Posts the login credentials as a flat JSON object with no time or hash; the app version
        /// from AppData is always appended, so the server sees which client build is logging in.
        /// </summary>
        public async Task<Result> LoginAsync(string account, string password,string device_id,string push_code,int country_id)
        {
            Analytics.TrackEvent("LoginAsync Start");
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/Login";

            JObject json = new JObject();
            json.Add("account", account);
            json.Add("password", password);
            json.Add("device_id", device_id);
            json.Add("push_code", push_code);
            json.Add("country_id", country_id);
            json.Add("version", AppData.Version);

            // Formatting.None writes the JSON on one line; the content type is set on the body
            // because the client's default Accept header only covers the response.
            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            // The body is read before the status check, so an error reply is downloaded and then
            // discarded; callers only see null and can't tell a 401 from a 500.
            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Same request as the other LoginAsync overload plus an app_type key; both share the Login
        /// endpoint, so the server has to accept bodies with or without app_type.
        /// </summary>
        public async Task<Result> LoginAsync(string account, string password, string device_id, string push_code, int country_id, int app_type)
        {
            Analytics.TrackEvent("LoginAsync Start");
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/Login";

            JObject json = new JObject();
            json.Add("account", account);
            json.Add("password", password);
            json.Add("device_id", device_id);
            json.Add("push_code", push_code);
            json.Add("country_id", country_id);
            json.Add("app_type", app_type);
            json.Add("version", AppData.Version);

            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Checks a logged-in member's status with a GET whose query holds the time, member id,
        /// login token and hash; on failure the caller gets null, not the reason.
        /// </summary>
        public async Task<Result> CheckStatusAsync(int member_id, string login_token)
        {
            Analytics.TrackEvent("CheckStatusAsync Start");
            Double Unix_time = Tool.GetUnixTime();
            // The hash order is member id, time, then token, and the server must concatenate in
            // the same order; moving any field changes the hash and the request is refused.
            string hash = Tool.MD5Encrypt("5678" + member_id.ToString() + Unix_time.ToString() + login_token + "1234");

            // The same Unix_time value goes into both the hash and the t parameter, so the server
            // can redo the hash from the query alone.
            string url = string.Format("{0}/{1}/CheckStatus?t={2}&member_id={3}&login_token={4}&hash={5}",
                                        AppData.ApiUrl, AppData.ApiVersion, Unix_time, member_id, login_token, hash);
            

            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }
     
        /// <summary>
        /// Registers a new member by posting the whole serialized Member; a null member returns
        /// null without any request, but the analytics event is still logged first.
        /// </summary>
        public async Task<Result> RegisterAsync(Member member)
        {
            Analytics.TrackEvent("RegisterAsync Start");
            if (member == null)
                return null;
            // Writes into the caller's object, so the member keeps AppData.Version even when the
            // request fails.
            member.Version = AppData.Version;
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/Register";

            StringContent stringContent = new StringContent(JsonConvert.SerializeObject(member), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Posts the same registration body as RegisterAsync but through RestSharp, so the shared
        /// HttpClient's 60 second timeout and 512000 byte limit don't apply here.
        /// </summary>
        public async Task<Result> Register2Async(Member member)
        {
            Analytics.TrackEvent("Register2Async Start");
            if (member == null)
                return null;
            member.Version = AppData.Version;

            // A new RestClient is built on each call, pointing straight at the Register endpoint;
            // the request itself carries no extra path.
            RestClient Client = new RestClient($"{AppData.ApiUrl}/{AppData.ApiVersion}/Register");


            RestRequest request = new RestRequest();
            request.Method = Method.Post;
            request.AddJsonBody(member, "application/json");

            // RestSharp deserializes the body into Result itself, so JSON mapping goes through
            // RestSharp's serializer rather than JsonConvert as in the other methods.
            RestResponse<Result> response = await Client.ExecuteAsync<Result>(request);

            // Returns null whenever RestSharp reports the exchange as not successful; otherwise
            // Data may still be null if the body didn't map onto Result.
            if (response.IsSuccessful)
            {
                return response.Data;
            }

            return null;
        }

        /// <summary>
        /// Posts a changed member to Member/{token}, taking the token from AppData.LoginToken
        /// rather than from a parameter, so a login must have set it beforehand.
        /// </summary>
        public async Task<Result> UpdateMemberAsync(Member member)
        {
            Analytics.TrackEvent("UpdateMemberAsync Start");
            if (member == null)
                return null;
            // Unlike RegisterAsync, the version comes from the installed package via
            // Xamarin.Essentials AppInfo, not AppData.Version; these device fields are written
            // into the caller's object before sending.
            member.Version = AppInfo.VersionString;
            member.device = DeviceInfo.Model;
            member.manufacturer = DeviceInfo.Manufacturer;
            member.deviceName = DeviceInfo.Name;
            // Fixed at 2 on every update, whatever value the caller's member held.
            member.MemberVersion = 2;
            member.deviceVersion = DeviceInfo.VersionString;

            // The token goes into the URL path, the updated member into the body.
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/Member/{AppData.LoginToken}";

            StringContent stringContent = new StringContent(JsonConvert.SerializeObject(member), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Sends a new password with the token and device id, signed by a hash over password,
        /// token, device id and time in that order.
        /// </summary>
        public async Task<Result> UpdatePasswordAsync(string password,string token,string device_id, string version, int country_id)
        {
            Analytics.TrackEvent("UpdatePasswordAsync Start");
            Double unix_time = Tool.GetUnixTime();
            // Example: the text hashed is the first fixed string, then the password, token, device
            // id and Unix time as text, then the second fixed string, all run together with no
            // separator.
            string hash = Tool.MD5Encrypt("5678" + password + token + device_id + unix_time.ToString() + "1234");
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/UpdatePassword";

            JObject json = new JObject();
            json.Add("country_id", country_id);
            json.Add("password", password);
            json.Add("token", token);
            json.Add("device_id", device_id);
            // The time travels as a JSON number while the hash used its ToString text; the server
            // has to turn it back into the same text to match.
            json.Add("time", unix_time);
            json.Add("version", version);
            json.Add("hash", hash);

            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Cancels an order, signing member id, order id, token, time and version; the body repeats
        /// each value so the server can recompute the hash.
        /// </summary>
        public async Task<Result> CancelOrderAsync(int memberid, int orderid, string token, string version)
        {
            Analytics.TrackEvent("CancelOrderAsync Start");
            Double unix_time = Tool.GetUnixTime();

            // Because the expression begins with a string, every + is concatenation: memberid 12
            // and orderid 7 add "12" and then "7" to the text, never the sum 19.
            string hash = Tool.MD5Encrypt("5678" + memberid + orderid + token + unix_time + version + "1234");
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/CancelOrder";

            JObject json = new JObject();
            json.Add("memberid", memberid);
            json.Add("orderid", orderid);
            json.Add("token", token);
            json.Add("time", unix_time);
            json.Add("version", version);
            json.Add("hash", hash);

            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Posts the SMS code for checking, with token, device id, country and a hash over code,
        /// token, device id and time; country_id is sent but not hashed.
        /// </summary>
        public async Task<Result> VerifyAsync(string smscode,string token,string device_id, int country_id)
        {
            Analytics.TrackEvent("VerifyAsync Start");
            Double unix_time = Tool.GetUnixTime();
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/Verify";
            // The url is built before the hash here, but only the hash order matters to the
            // server: smscode, token, device_id, time.
            string hash = Tool.MD5Encrypt("5678" + smscode + token + device_id + unix_time.ToString() + "1234");

            JObject json = new JObject();
            json.Add("smscode", smscode);
            json.Add("token", token);
            json.Add("device_id", device_id);
            json.Add("time", unix_time);
            json.Add("country_id", country_id);
            json.Add("hash", hash);

            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Sends a renewed consent for the given login token, signed over the token and time only.
        /// </summary>
        public async Task<Result> ReConsentAsync(string login_token)
        {
            Analytics.TrackEvent("ReConsentAsync Start");
            Double unix_time = Tool.GetUnixTime();
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/ReConsent";
            string hash = Tool.MD5Encrypt("5678" + login_token + unix_time.ToString() + "1234");

            JObject json = new JObject();
            json.Add("login_token", login_token);
            json.Add("time", unix_time);
            json.Add("hash", hash);

            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }


        /// <summary>
        /// Checks a promo code for a member; the hash covers promo, token, member id, login token
        /// and time in that order.
        /// </summary>
        public async Task<Result> CheckPromoAsync(string promo,string token, int member_id,string login_token)
        {
            Analytics.TrackEvent("CheckPromoAsync Start");
            Double unix_time = Tool.GetUnixTime();
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/CheckPromo";
            string hash = Tool.MD5Encrypt("5678" + promo + token + member_id.ToString() + login_token + unix_time.ToString() + "1234");

            JObject json = new JObject();
            json.Add("promo", promo);
            json.Add("token", token);
            // The body keys are memberid and logintoken without underscores, unlike the
            // login_token key used by ReConsentAsync; each endpoint expects its own spelling.
            json.Add("memberid", member_id);
            json.Add("logintoken", login_token);
            json.Add("time", unix_time);
            json.Add("hash", hash);

            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Starts a password reset from phone, document number and its expiry, device and country,
        /// all included in the hash.
        /// </summary>
        public async Task<Result> ForgetPassword(string phone,string arc_no,DateTime arc_expire, string device_id, int country_id)
        {
            Analytics.TrackEvent("ForgetPassword Start");
            Double unix_time = Tool.GetUnixTime();
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/ForgetPassword";
            // arc_expire enters the hash through DateTime.ToString(), which follows the device's
            // current culture, so the server must rebuild exactly that text.
            string hash = Tool.MD5Encrypt("5678" + phone + arc_no + arc_expire.ToString() + device_id + country_id.ToString() + unix_time.ToString() + "1234");

            JObject json = new JObject();
            json.Add("phone", phone);
            json.Add("arc_no", arc_no);
            // The JObject writes the DateTime in JSON date form, not the ToString text used for
            // the hash.
            json.Add("arc_expire", arc_expire);
            json.Add("device_id", device_id);
            json.Add("country_id", country_id);
            json.Add("time", unix_time);
            json.Add("hash", hash);

            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Asks for the SMS to be resent with no time or hash; the keys are PascalCase, unlike the
        /// snake_case keys of most other bodies.
        /// </summary>
        public async Task<Result> ReSendSMS(string phone, string token)
        {
            Analytics.TrackEvent("ReSendSMS Start");
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/ReSendSMS";

            JObject json = new JObject();
            json.Add("DeviceToken", token);
            json.Add("Phone", phone);

            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Adds a recipient by posting the serialized RecipientUser; time and hash go in the query
        /// string, not the body.
        /// </summary>
        public async Task<Result> AddRecipientAsync(RecipientUser user)
        {
            Analytics.TrackEvent("AddRecipientAsync Start");
            if (user == null)
                return null;

            Double unix_time = Tool.GetUnixTime();
            // Only the time and the user's login_token are hashed, so the other recipient fields
            // in the body are not covered by the hash.
            string hash = Tool.MD5Encrypt("5678" + unix_time.ToString() + user.login_token + "1234");

            // Example: for time 1700000000 the query is Recipient?t=1700000000&hash=<hash of that
            // time and token>, and the server rebuilds the hash from t and the token in the body.
            string url = string.Format("{0}/{1}/Recipient?t={2}&hash={3}", AppData.ApiUrl, AppData.ApiVersion, unix_time, hash);
            StringContent stringContent = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Same request as AddRecipientAsync but sent to the Recipient2 endpoint.
        /// </summary>
        public async Task<Result> AddRecipient2Async(RecipientUser user)
        {
            Analytics.TrackEvent("AddRecipient2Async Start");
            if (user == null)
                return null;

            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + user.login_token + "1234");

            string url = string.Format("{0}/{1}/Recipient2?t={2}&hash={3}", AppData.ApiUrl, AppData.ApiVersion, Unix_Time, hash);
            StringContent stringContent = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Same request as AddRecipientAsync but sent to the Recipient3 endpoint; all three need
        /// user.login_token set or the hash is built without a token.
        /// </summary>
        public async Task<Result> AddRecipient3Async(RecipientUser user)
        {
            Analytics.TrackEvent("AddRecipient3Async Start");
            if (user == null)
                return null;

            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + user.login_token + "1234");

            string url = string.Format("{0}/{1}/Recipient3?t={2}&hash={3}", AppData.ApiUrl, AppData.ApiVersion, Unix_Time, hash);
            StringContent stringContent = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Fetches the member's recipients with a GET to Recipient/{token}, signing time then
        /// token.
        /// </summary>
        public async Task<Result> LoadRecipientListAsync(string login_token)
        {
            Analytics.TrackEvent("LoadRecipientListAsync Start");
            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + login_token + "1234");

            string url = string.Format("{0}/{1}/Recipient/{2}?t={3}&hash={4}",
                                        AppData.ApiUrl, AppData.ApiVersion, login_token, Unix_Time, hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// This overload filters by payment type and goes to Recipient2/{token} instead of
        /// Recipient/{token}.
        /// </summary>
        public async Task<Result> LoadRecipientListAsync(int payment_type, string login_token)
        {
            Analytics.TrackEvent("LoadRecipientListAsync Start");
            Double Unix_Time = Tool.GetUnixTime();
            // payment_type comes first in the hash, before time and token; the same value also
            // goes into the query so the server can redo the hash.
            string hash = Tool.MD5Encrypt("5678" + payment_type.ToString() + Unix_Time.ToString() + login_token + "1234");

            string url = string.Format("{0}/{1}/Recipient2/{2}?payment_type={3}&t={4}&hash={5}",
                                        AppData.ApiUrl, AppData.ApiVersion, login_token, payment_type ,Unix_Time, hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Fetches the member's orders with a GET to Order/{token}, using the same time-then-token
        /// hash as the recipient list.
        /// </summary>
        public async Task<Result> LoadOrderListAsync(string login_token)
        {
            Analytics.TrackEvent("LoadOrderListAsync Start");
            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + login_token + "1234");

            string url = string.Format("{0}/{1}/Order/{2}?t={3}&hash={4}",
                                        AppData.ApiUrl, AppData.ApiVersion, login_token, Unix_Time, hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Loads startup data with no member; the hash covers only the time, while version and
        /// platform ride unsigned in the query.
        /// </summary>
        public async Task<Result> LoadInfoAsync()
        {
            Analytics.TrackEvent("LoadInfoAsync Start");
            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + "1234");

            // Device.RuntimePlatform is the Xamarin.Forms platform name, such as "iOS" or
            // "Android", so the server can answer per platform.
            string url = string.Format("{0}/{1}/Init?t={2}&hash={3}&version={4}&device={5}",
                                        AppData.ApiUrl, AppData.ApiVersion, Unix_Time, hash, AppData.Version, Device.RuntimePlatform);

            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Same Init request as the overload without arguments plus member_id, which joins the hash
        /// after the time.
        /// </summary>
        public async Task<Result> LoadInfoAsync(int member_id)
        {
            Analytics.TrackEvent("LoadInfoAsync Start");
            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + member_id.ToString() + "1234");

            string url = string.Format("{0}/{1}/Init?t={2}&member_id={3}&hash={4}&version={5}&device={6}",
                                        AppData.ApiUrl, AppData.ApiVersion, Unix_Time, member_id , hash, AppData.Version, Device.RuntimePlatform);
            

            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }
      
        /// <summary>
        /// Calls the Info endpoint rather than Init, adding currency and AppData.AppType; the hash
        /// covers only time and member id, so currency and app_type aren't signed.
        /// </summary>
        public async Task<Result> LoadInfo2Async(int member_id, string currency)
        {
            Analytics.TrackEvent("LoadInfo2Async Start");
            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + member_id.ToString() + "1234");

            string url = string.Format("{0}/{1}/Info?t={2}&member_id={3}&hash={4}&version={5}&device={6}&currency={7}&app_type={8}",
                                        AppData.ApiUrl, AppData.ApiVersion, Unix_Time, member_id, hash, AppData.Version, Device.RuntimePlatform, currency, AppData.AppType);


            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }


        /// <summary>
        /// Loads rates for a country and currency; only the time is hashed, and the id, currency
        /// and version values travel unsigned in the query.
        /// </summary>
        public async Task<Result> LoadRateAsync(int country_id, string currency)
        {
            Analytics.TrackEvent("LoadRateAsync Start");
            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + "1234");

            string url = string.Format("{0}/{1}/Rate?id={2}&currency={3}&t={4}&hash={5}&version={6}",
                                        AppData.ApiUrl, AppData.ApiVersion, country_id, currency , Unix_Time, hash, AppData.Version);

            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// This overload names the time parameter "time" rather than "t" and hashes the currency
        /// before it; the server reads each endpoint's own parameter names.
        /// </summary>
        public async Task<Result> LoadRateAsync(string currency)
        {
            Analytics.TrackEvent("LoadRateAsync Start");
            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + currency + Unix_Time.ToString() + "1234");

            string url = string.Format("{0}/{1}/Rate?currency={2}&time={3}&hash={4}",
                                        AppData.ApiUrl, AppData.ApiVersion, currency, Unix_Time, hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Unlike the other methods it returns the raw JObject and catches every exception, so a
        /// timeout, network error or bad JSON all return null just like a failed status.
        /// </summary>
        public async Task<JObject> LoadRealRateAsync()
        {
            Analytics.TrackEvent("LoadRealRateAsync Start");
            try
            {
                Double Unix_Time = Tool.GetUnixTime();
                string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + "1234");

                // The currency parameter is sent with no value; only time and hash carry data.
                string url = string.Format("{0}/{1}/RealRate?currency&time={2}&hash={3}",
                                            AppData.ApiUrl, AppData.ApiVersion, Unix_Time, hash);

                HttpResponseMessage response = await client.GetAsync(url);
                string content = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    JObject Ret_Val = JsonConvert.DeserializeObject<JObject>(content);
                    return Ret_Val;
                }
            }
            catch { };

            // Reached on a non-success status or after any exception caught above.
            return null;
        }

        /// <summary>
        /// Loads a member with a GET to Member/{token}?id=..., the same path that UpdateMemberAsync
        /// posts to; the hash order is id, time, token.
        /// </summary>
        public async Task<Result> LoadMemberAsync(int member_id, string login_token)
        {
            Analytics.TrackEvent("LoadMemberAsync Start");
            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + member_id.ToString() + Unix_Time.ToString() + login_token + "1234");

            string url = string.Format("{0}/{1}/Member/{2}?id={3}&t={4}&hash={5}",
                                        AppData.ApiUrl, AppData.ApiVersion, login_token, member_id, Unix_Time, hash);


            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Creates an order from the serialized Order; a null order returns null with no request,
        /// and the hash uses order.login_token.
        /// </summary>
        public async Task<Result> CreateOrderAsync(Order order)
        {
            Analytics.TrackEvent("CreateOrderAsync Start");
            if (order == null)
                return null;

            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + order.login_token + "1234");

            string url = string.Format("{0}/{1}/Order?t={2}&hash={3}", AppData.ApiUrl, AppData.ApiVersion, Unix_Time, hash);
            StringContent stringContent = new StringContent(JsonConvert.SerializeObject(order), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Loads language data for lang_id; the hash is the time followed by the language id.
        /// </summary>
        public async Task<Result> LoadLangDataAsync(int lang_id)
        {
            Analytics.TrackEvent("LoadLangDataAsync Start");
            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + lang_id.ToString() + "1234");

            string url = string.Format("{0}/{1}/Lang?id={2}&t={3}&hash={4}",
                                        AppData.ApiUrl, AppData.ApiVersion, lang_id, Unix_Time, hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }


        /// <summary>
        /// Sends a GET to the Lang endpoint with lang_id and the time-then-id hash, returning the
        /// reply as a Result.
        /// </summary>
        public async Task<Result> LoadServiceChargeAsync(int lang_id)
        {
            Analytics.TrackEvent("LoadServiceChargeAsync Start");
            Double Unix_Time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + Unix_Time.ToString() + lang_id.ToString() + "1234");

            string url = string.Format("{0}/{1}/Lang?id={2}&t={3}&hash={4}",
                                        AppData.ApiUrl, AppData.ApiVersion, lang_id, Unix_Time, hash);

            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Posts an image string and a name to fb/share directly under the base URL, without the
        /// API version segment and with no time or hash.
        /// </summary>
        public async Task<Result> FBShareAsync(string imageString, string no)
        {
            Analytics.TrackEvent("FBShareAsync Start");
            string url = $"{AppData.ApiUrl}/fb/share";


            JObject json = new JObject();
            json.Add("image", imageString);
            json.Add("name", no);

            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }

        /// <summary>
        /// Requests the payment type list for a country with a POST, hashing time then country id.
        /// </summary>
        public async Task<Result> GetPaymetnType(int country_id) {

            Analytics.TrackEvent("GetPaymetnType Start");
            double unix_time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + unix_time.ToString() + country_id.ToString() + "1234");
            string url = $"{AppData.ApiUrl}/{AppData.ApiVersion}/GetPaymentTypeList";

            JObject json = new JObject();
            // country_id is sent as a JSON string here, not as a number as in the other bodies.
            json.Add("country_id", country_id.ToString());
            // The time key is "t" in this body, where the other POST bodies use "time".
            json.Add("t", unix_time);
            json.Add("hash", hash);

            StringContent stringContent = new StringContent(json.ToString(Formatting.None), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, stringContent);
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                Result Ret_Val = JsonConvert.DeserializeObject<Result>(content);
                return Ret_Val;
            }

            return null;
        }
    }
}
