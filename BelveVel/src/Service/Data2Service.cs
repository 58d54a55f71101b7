/*
 * Fetches start-up data, language strings and login results from the versioned API at
 * AppData.ApiUrl through one shared HttpClient. The two GET calls send an MD5 hash of the Unix
 * time between fixed prefix and suffix strings, along with that same time as t. Login posts its
 * fields as JSON without a hash. Each call returns the deserialized Result on a success status and
 * null otherwise, and timeouts, network errors and invalid JSON throw.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelveVel.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.Service
{
    public class Data2Service
    {
        HttpClient client;
        public string allowCert = "3082010A0282010100A56C6AE19BF69FBC1A2D73C442C17B7ACE25F93C9A4EB2A7520CEEE91C652A0196DB9F806B341BC166E2A5F9D62D54468C0D3D31A8F08D663E2AA96B63819CD0584053D9BFD26C56222DDB5D58DFAF0637EB94DB4725968776028533149ADB33BA5B49A7963143B7CC8F7C3E8ECE97BEF5A0892A98C9B8C6E5A4EF8DB9FAEAE914F2B56B1E410143B8A3FF89A6791685AF2C2BCEAEE2AAAEA01A88DCD92A2BEE91383F68146F58348E5B38CA32969D807C29F073536B450EF2009C08024CAC550079AD692129DBBB3E5668C1EB80C70C3F68F8D6263D4A354E9A834BA12F6303A5243B60F062787FAAF48E261AEAD2474E1822686D3519068E639B7C49EC9FBB0203010001";
        public Data2Service()
        {
            client = new HttpClient();
            client.Timeout = TimeSpan.FromMilliseconds(60000);
            // Half of CustomerService's limit: a response body over 256000 bytes fails the
            // request.
            client.MaxResponseContentBufferSize = 256000;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }
        /// <summary>
        /// Loads a certificate from a file path and returns its public key as a hexadecimal string;
        /// a missing or invalid file throws.
        /// </summary>
        static string GetPubKey(String certFile)
        {
            return X509Certificate.CreateFromCertFile(certFile).GetPublicKeyString();
        }
        public async Task<Result> LoadInfoAsync()
        {
            double time = Tool.GetUnixTime();
            // Only the time is hashed here; version, platform and app type travel in the query but
            // are not part of the hash.
            string hashHex = Tool.MD5Encrypt("5678" + time + "1234");
            // Device.RuntimePlatform gives the running platform's name, such as Android or iOS.
            string url = $"{AppData.ApiUrl}/v2.0/Init?t={time}&hash={hashHex}&version={AppData.Version}&device={Device.RuntimePlatform}&app_type={AppData.AppType}";
            HttpResponseMessage response = await client.GetAsync(url);
            string content = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                var data = JsonConvert.DeserializeObject<Result>(content);
                return data;
            }
            return null;
        }
        public async Task<Result> LoadLangDataAsync(int lang_id)
        {

            double time = Tool.GetUnixTime();
            // Example: time 100 and lang_id 3 hash the string 567810031234, and the same time is
            // sent as t.
            string hashHex = Tool.MD5Encrypt("5678" + time + lang_id + "1234");
            string url = $"{AppData.ApiUrl}/v1.0/Lang?id={lang_id}&t={time}&hash={hashHex}";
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
        /// Sends account and password in the JSON body with the device and push identifiers;
        /// version and platform come from app state rather than from arguments.
        /// </summary>
        public async Task<Result> LoginAsync(string account, string password, String device_id, string push_code, int country_id, int app_type)
        {
            string url = $"{AppData.ApiUrl}/v2.0/Login";
            JObject json = new JObject();
            json.Add("account", account);
            json.Add("password", password);
            json.Add("device_id", device_id);
            json.Add("push_code", push_code);
            json.Add("country_id", country_id);
            json.Add("app_type", app_type);
            json.Add("version", AppData.Version);
            json.Add("platform", Device.RuntimePlatform);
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
    }
}
