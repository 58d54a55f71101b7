/*
 * Calls the payment API at AppData.PaymentApiUrl to check a binding, bind an account, start a
 * payment or unbind. It uses one HttpClient per instance with a 60-second timeout and a
 * 512,000-byte response cap. Each method signs the request with Tool.MD5Encrypt over a fixed
 * prefix, some fields and the Unix time t, passes t and hash in the query string, and returns the
 * body as Result on a success status or null otherwise. Request exceptions propagate to the
 * caller.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using BelveVel.Models;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace BelveVel.Service
{
    public class SyralorService
    {
        HttpClient client;
        public SyralorService()
        {
            client = new HttpClient();
            client.Timeout = TimeSpan.FromMilliseconds(60000);
            client.MaxResponseContentBufferSize = 256000 * 2;
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }
        public async Task<Result> hasBindingSyralor(int member_id,string device_id)
        {
            double t = Tool.GetUnixTime();
            // The hash input order is member ID, device ID, then t; all three are also sent as
            // query parameters.
            string hash = Tool.MD5Encrypt("5678" + member_id.ToString() + device_id + t.ToString() + "1234");

            // The member ID goes in the query under the key "id".
            string url = string.Format("{0}/SyralorEdda/hasBindingSyralor?id={1}&device_id={2}&t={3}&hash={4}", AppData.PaymentApiUrl,member_id,device_id,t,hash);
            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                // A success status whose body is not valid Result JSON makes DeserializeObject
                // throw.
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }


        public async Task<Result> BindingAccountWebAsync(int member_id, string device_id, string action)
        {
            double t = Tool.GetUnixTime();
            // The hash covers device_id, action and t but not member_id, which travels only in the
            // JSON body.
            string hash = Tool.MD5Encrypt("5678" + device_id + action + t.ToString() + "1234");

            string url = string.Format("{0}/SyralorEdda/BindingAccountWeb?t={1}&hash={2}", AppData.PaymentApiUrl, t, hash);

            JObject data = new JObject();
            // member_id is sent as a JSON string, not a number.
            data.Add("member_id", member_id.ToString());
            data.Add("device_id", device_id);
            data.Add("action", action);
            var content = new StringContent(data.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(url, content);
            string result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        public async Task<Result> PaymentWebAsync(string OrderNo)
        {
            double t = Tool.GetUnixTime();
            // Only t is hashed; the order number goes in the JSON body.
            string hash = Tool.MD5Encrypt("5678" + t.ToString() + "1234");

            string url = string.Format("{0}/SyralorEdda/PaymentWeb?t={1}&hash={2}", AppData.PaymentApiUrl, t, hash);

            JObject data = new JObject();
            data.Add("order_no", OrderNo);
            var content = new StringContent(data.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(url, content);
            string result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }

        public async Task<Result> UnBind(int member_id)
        {
            double t = Tool.GetUnixTime();
            // As in PaymentWebAsync, only t is hashed; member_id is posted as a string in the
            // body.
            string hash = Tool.MD5Encrypt("5678" + t.ToString() + "1234");

            string url = string.Format("{0}/SyralorEdda/unBind?t={1}&hash={2}", AppData.PaymentApiUrl, t, hash);

            JObject data = new JObject();
            data.Add("member_id", member_id.ToString());
            var content = new StringContent(data.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(url, content);
            string result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }
    }
}
