/*
 * Calls three endpoints of a versioned JSON web API and turns each reply into a Result. One
 * HttpClient, set up once in the constructor, is shared by every method. Each method reads the
 * current Unix time, builds an MD5 hash from fixed strings, that time and the login token in its
 * own order, and puts the time and hash in the query string. A success status gives the
 * deserialized body. Any other status gives null, while network failures and timeouts are thrown
 * to the caller.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using BelveVel.Models;

namespace BelveVel.Service
{
    public class Data5Service
    {
        HttpClient client;
        
        /// <summary>
        /// Inserted after AppData.ApiUrl in every URI, e.g. {ApiUrl}/v5.0/Info/{token}.
        /// </summary>
        string ApiVersion = "v5.0";
        public string allowCert = "3082010A0282010100A56C6AE19BF69FBC1A2D73C442C17B7ACE25F93C9A4EB2A7520CEEE91C652A0196DB9F806B341BC166E2A5F9D62D54468C0D3D31A8F08D663E2AA96B63819CD0584053D9BFD26C56222DDB5D58DFAF0637EB94DB4725968776028533149ADB33BA5B49A7963143B7CC8F7C3E8ECE97BEF5A0892A98C9B8C6E5A4EF8DB9FAEAE914F2B56B1E410143B8A3FF89A6791685AF2C2BCEAEE2AAAEA01A88DCD92A2BEE91383F68146F58348E5B38CA32969D807C29F073536B450EF2009C08024CAC550079AD692129DBBB3E5668C1EB80C70C3F68F8D6263D4A354E9A834BA12F6303A5243B60F062787FAAF48E261AEAD2474E1822686D3519068E639B7C49EC9FBB0203010001";

        #region Constructor
        public Data5Service()
        {
            client = new HttpClient();
            // 60000 ms is 60 seconds; a slower request throws rather than returning null.
            client.Timeout = TimeSpan.FromMilliseconds(60000);
            // A response body larger than 256000 bytes makes the read throw.
            client.MaxResponseContentBufferSize = 256000;

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }
        #endregion

        #region Methods
        public async Task<Result> AddRecipient3Async(RecipientUser user)
        {
            // A null user returns null without any request, the same result a failed status gives.
            if (user == null)
            {
                return null;
            }

            // This one value goes into both the hash and the t parameter, so the two always match.
            double unixtime = Tool.GetUnixTime();
            //hash=MD5(“5678” + time + login_token + “1234”)
            string hash = Tool.MD5Encrypt("5678"
                + unixtime.ToString()
                + user.login_token
                + "1234");

            //api data5 url
            string uri = string.Format("{0}/{1}/Recipient3?t={2}&hash={3}",
                AppData.ApiUrl, ApiVersion, unixtime, hash);

            // The whole user object is serialized as the JSON request body.
            StringContent content = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(uri, content);
            // The body is read before the status check and is thrown away when the status is not a
            // success.
            string responseContent = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(responseContent);
            }
            return null;
        }

        public async Task<Result> LoadRecipientListAsync(int payment_type, string login_token)
        {
            // The hash puts payment_type before the time, while the URI lists payment_type after
            // the token.
            double unixtime = Tool.GetUnixTime();
            //hash=MD5(“5678” + payment_type + time + login_token + “1234”)
            string hash = Tool.MD5Encrypt("5678"
                + payment_type.ToString()
                + unixtime.ToString()
                + login_token
                + "1234");

            //api data5 url
            string uri = string.Format("{0}/{1}/Recipient/{2}?payment_type={3}&t={4}&hash={5}",
                AppData.ApiUrl, ApiVersion, login_token, payment_type, unixtime, hash);

            HttpResponseMessage response = await client.GetAsync(uri);
            string responseContent = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(responseContent);
            }
            return null;
        }

        public async Task<Result> LoadInfoAsync(string login_token)
        {
            // The hash order differs from the other methods: token first, then time. The query
            // names the time parameter time rather than t.
            double unixtime = Tool.GetUnixTime();
            //hash=MD5(“5678” + login_token + time + "1234")
            string hash = Tool.MD5Encrypt("5678" + login_token + unixtime.ToString() + "1234");

            //api data5 url
            string uri = $"{AppData.ApiUrl}/{ApiVersion}/Info/{login_token}?time={unixtime}&hash={hash}";

            HttpResponseMessage response = await client.GetAsync(uri);
            string responseContent = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(responseContent);
            }
            return null;
        }
        #endregion
    }
}
