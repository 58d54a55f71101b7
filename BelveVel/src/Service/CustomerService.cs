/*
 * Wraps the customer-service chat and helpdesk endpoints in async methods that share one
 * HttpClient set up in the constructor. Most methods build a query URL or a JSON body from their
 * arguments and AppData, send it, and turn a success response into a Result. A non-success status
 * gives null, while timeouts, network failures and malformed JSON surface as exceptions. Hashes
 * are built from the Unix time between fixed prefix and suffix strings. SendMessageByOrder hands
 * its link to the device's launcher instead of requesting it. The two error variants fire their
 * request through a separate client and do not inspect the response.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelveVel.Models;
using Xamarin.Essentials;

namespace BelveVel.Service
{
    public class CustomerService
    {
        /// <summary>
        /// Shared by every method except SendMessageByError and SendMessageByErrorGuest, which
        /// create their own client.
        /// </summary>
        HttpClient client;
        public CustomerService()
        {
            client = new HttpClient();
            // 60000 ms is a 60-second limit per request; exceeding it ends the awaited call with
            // an exception rather than a null result.
            client.Timeout = TimeSpan.FromMilliseconds(60000);
            // Caps a buffered response body at 512000 bytes; a larger body fails the request
            // instead of being truncated.
            client.MaxResponseContentBufferSize = 512000;
            // Sent with every request from this client, so the server is asked for JSON.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }
        /// <summary>
        /// Requests the customer-service input data for a member; the query carries only memberid
        /// and user_source=3.
        /// </summary>
        public async Task<Result> CustomerInput(int member_id, string login_token)
        {
            double time = Tool.GetUnixTime();
            string to_calc = "5678" + member_id + time + login_token + "1234";
            String hashHex = Tool.MD5Encrypt(to_calc);
            string url = $"{AppData.CustomerServiceUrl}/CustomerInput/?memberid={member_id}&user_source=3";
            // ResponseHeadersRead lets GetAsync finish once headers arrive, and the body is then
            // read in full by ReadAsStringAsync below.
            HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            string content = await response.Content.ReadAsStringAsync();
            // The body is read before the status check, so an error response is downloaded and
            // then dropped, and the caller gets null.
            if (response.IsSuccessStatusCode)
            {
                var data = JsonConvert.DeserializeObject<Result>(content);
                return data;
            }
            return null;
        }
        /// <summary>
        /// Posts one chat message as a JSON object; a null photo or message is written as JSON null
        /// rather than omitted.
        /// </summary>
        public async Task<Result> SendMessage(int doc_id, string doc_no, string message, string send_name, string photo)
        {
            double time = Tool.GetUnixTime();
            string to_calc = "5678" + doc_id + doc_no + message + send_name + time + "1234";
            String hashHex = Tool.MD5Encrypt(to_calc);
            string url = $"{AppData.CustomerServiceUrl}/SendMessage";
            JObject json = new JObject();
            json.Add("doc_id", doc_id);
            json.Add("doc_no", doc_no);
            json.Add("message", message);
            json.Add("send_name", send_name);
            json.Add("photo", photo);
            // Formatting.None writes the JSON without whitespace, sent as UTF-8 with an
            // application/json content type.
            StringContent str = new StringContent(json.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, str);
            string content = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                var data = JsonConvert.DeserializeObject<Result>(content);
                return data;
            }
            return null;
        }
        /// <summary>
        /// Passes doc_id and last_id in the query, and the server's Result is returned unchanged.
        /// </summary>
        public async Task<Result> UpdateMessage(int doc_id, int last_id)
        {
            double time = Tool.GetUnixTime();
            string to_calc = "5678" + doc_id + time + last_id + "1234";
            String hashHex = Tool.MD5Encrypt(to_calc);
            string url = $"{AppData.CustomerServiceUrl}/UpdateMessage/?doc_id={doc_id}&last_id={last_id}";
            HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            string content = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                var data = JsonConvert.DeserializeObject<Result>(content);
                return data;
            }
            return null;
        }
        /// <summary>
        /// The hash covers only the time and country_id, not docId. For example, time 100 and
        /// country_id 2 hash the string 567810021234, and t carries the same time value.
        /// </summary>
        public async Task<Result> GetQandA(int docId, int country_id)
        {
            double time = Tool.GetUnixTime();
            string hash = Tool.MD5Encrypt("5678" + time + country_id + "1234");
            string url = $"{AppData.CustomerServiceUrl}/GetQandA/?doc_id={docId}&country_id={country_id}&t={time}&hash={hash}";
            // Without ResponseHeadersRead the whole body is buffered under the 512000-byte cap
            // before this call returns.
            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                var data = JsonConvert.DeserializeObject<Result>(content);
                return data;
            }
            return null;
        }
        /// <summary>
        /// Opens the helpdesk order-status login link through Launcher, so nothing is returned. The
        /// hashed string joins the time, AppData.LoginToken and the literal 1, while the token
        /// argument goes into the query as login_token.
        /// </summary>
        public async Task SendMessageByOrder(string token, string id)
        {
            double time = Tool.GetUnixTime();
            string to_calc = "5678" + time + AppData.LoginToken + 1 + "1234";
            String hashHex = Tool.MD5Encrypt(to_calc);
            string url = $"{AppData.HelpdeskUrl}/Login/SSOLoginByOrderStatus?login_token={token}&source=3&order_no={id}&time={time}&hash={hashHex}";
            await Launcher.OpenAsync(url);
        }
        /// <summary>
        /// Uses a new local HttpClient that hides the field, so the 60-second timeout, buffer cap
        /// and JSON Accept header do not apply. The response is awaited but not inspected.
        /// </summary>
        public async Task SendMessageByError(string token, string message)
        {
            double time = Tool.GetUnixTime();
            string to_calc = "5678" + time + AppData.LoginToken + 1 + "1234";
            String hashHex = Tool.MD5Encrypt(to_calc);
            string url = $"{AppData.HelpdeskUrl}/Login/SSOLoginByError?login_token={token}&source=3&message={message}&time={time}&hash={hashHex}";
            HttpClient client = new HttpClient();
            await client.GetAsync(url);
        }
        /// <summary>
        /// Posts a base64 photo together with the login token as JSON strings to the helpdesk
        /// endpoint.
        /// </summary>
        public async Task<Result> SendImage(string token, string photoBase64)
        {
            string url = $"{AppData.HelpdeskUrl}/SendImage";
            JObject json = new JObject();
            json.Add("login_token", token);
            json.Add("upload_photo", photoBase64);
            StringContent str = new StringContent(json.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, str);
            string content = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                var data = JsonConvert.DeserializeObject<Result>(content);
                return data;
            }
            return null;
        }
        /// <summary>
        /// Guest counterpart of CustomerInput, keyed by device_id; the language argument is sent as
        /// country_id.
        /// </summary>
        public async Task<Result> GuestInput(string device_id, int language, string login_token)
        {
            double time = Tool.GetUnixTime();
            string to_calc = "5678" + device_id + time + login_token + "1234";
            String hashHex = Tool.MD5Encrypt(to_calc);
            string url = $"{AppData.CustomerServiceUrl}/GuestInput/?device_id={device_id}&country_id={language}&user_source=3";
            HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            string content = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                var data = JsonConvert.DeserializeObject<Result>(content);
                return data;
            }
            return null;
        }
        /// <summary>
        /// Like SendImage but keyed by device_id, with country_id read from AppData.Language at
        /// call time.
        /// </summary>
        public async Task<Result> SendImageGuest(string device_id, string photoBase64)
        {
            string url = $"{AppData.HelpdeskUrl}/SendImageGuest";
            JObject json = new JObject();
            json.Add("device_id", device_id);
            json.Add("upload_photo", photoBase64);
            json.Add("country_id", AppData.Language);
            StringContent str = new StringContent(json.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(url, str);
            string content = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                var data = JsonConvert.DeserializeObject<Result>(content);
                return data;
            }
            return null;
        }
        /// <summary>
        /// Guest variant of SendMessageByError: it also uses its own HttpClient and ignores the
        /// response, and it appends device_id and AppData.Language as country_id to the link.
        /// </summary>
        public async Task SendMessageByErrorGuest(string device_id, string message)
        {
            double time = Tool.GetUnixTime();
            string to_calc = "5678" + time + AppData.LoginToken + 1 + "1234";
            String hashHex = Tool.MD5Encrypt(to_calc);
            string url = $"{AppData.HelpdeskUrl}/Login/SSOLoginByErrorGuest?device_id={device_id}&source=3&message={message}&time={time}&hash={hashHex}&country_id={AppData.Language}";
            HttpClient client = new HttpClient();
            await client.GetAsync(url);
        }
    }
}
