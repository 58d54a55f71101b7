/*
 * Talks to the registration backend through one HttpClient per instance. Each method builds a URL
 * from AppData, sends a GET or a JSON POST, and returns the body deserialized as Result on a
 * success status, or null otherwise. Network errors and timeouts are not caught and reach the
 * caller. RegisterAsync first uploads or verifies three images through AzureService and records
 * their names on the member, then normalizes BirthDay and posts the member. The GET checks sign a
 * string with Tool.MD5Encrypt and send that hash along with the Unix time t.
 */
using Acr.UserDialogs;
using BelveVel.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.Service
{
    public class PreRegisterService
    {
        HttpClient client;
        public PreRegisterService()
        {
            client = new HttpClient();
            client.Timeout = TimeSpan.FromMilliseconds(60000);
            // 256000 * 2 is 512,000 bytes; a response body larger than this makes the read throw.
            client.MaxResponseContentBufferSize = 256000 * 2;
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<Result> ScanPassportAsync(PreMember member)
        {
            string preRegisterUrl = AppData.ApiUrl + "/googleapi/GetPassportInfo";

            // PassportFrontImage must be non-null, since Convert.ToBase64String throws on null.
            string FrontImage = Convert.ToBase64String(member.PassportFrontImage);
            JObject data = new JObject();
            data.Add("front", FrontImage);
            data.Add("device_id", AppData.DeviceID);
            data.Add("language", AppData.Language);
            data.Add("device_version", DeviceInfo.Model);
            var content = new StringContent(data.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(preRegisterUrl, content);
            string result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }


        public async Task<Result> RegisterAsync(PreMember member)
        {
            // A null member returns null before any notification registration or upload takes
            // place.
            if(member == null)
                return null;
            DependencyService.Get<INotificationsInterface>().registeredForNotifications();

            // Device and app details are written onto the member so they go out in the serialized
            // body.
            member.Version = AppInfo.VersionString;
            member.device = DeviceInfo.Model;
            member.manufacturer = DeviceInfo.Manufacturer;
            member.deviceName = DeviceInfo.Name;
            member.deviceVersion = DeviceInfo.VersionString;

            AzureService azure = new AzureService();
            // Each image follows the same rule. New bytes are uploaded under
            // "{Passport}_{GUID}_{front|people|sign}.jpg". Without new bytes, the name already on
            // the member must exist in storage; otherwise it is cleared and ErrorHelper throws. A
            // throw ends the method, so later images are not handled and nothing is posted, and
            // this method does not remove images already uploaded.
            if (member.PassportFrontImage != null)
            {
                // The GUID keeps names distinct when the same passport number registers more than
                // once.
                member.PassportImageUrl = $"{member.Passport}_{Guid.NewGuid().ToString()}_front.jpg";
                MemoryStream stream = new MemoryStream(member.PassportFrontImage);
                var total = stream.Length;
                if (!await azure.UploadImageAsync(stream, member.PassportImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
            }
            else if (!await azure.CheckImageIsExist(member.PassportImageUrl))
            {
                member.PassportImageUrl = null;
                ErrorHelper.ThrowImageError();
            }

            if (member.PassportAndPeopleImage != null)
            {
                member.PassportAndPeopleImageUrl = $"{member.Passport}_{Guid.NewGuid().ToString()}_people.jpg";
                MemoryStream stream = new MemoryStream(member.PassportAndPeopleImage);
                var total = stream.Length;
                if (!await azure.UploadImageAsync(stream, member.PassportAndPeopleImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
            }
            else if (!await azure.CheckImageIsExist(member.PassportAndPeopleImageUrl))
            {
                member.PassportAndPeopleImageUrl = null;
                ErrorHelper.ThrowImageError();
            }

            if (member.SignImage != null)
            {
                member.SignImageUrl = $"{member.Passport}_{Guid.NewGuid().ToString()}_sign.jpg";
                MemoryStream stream = new MemoryStream(member.SignImage);
                var total = stream.Length;
                if (!await azure.UploadImageAsync(stream, member.SignImageUrl))
                {
                    ErrorHelper.ThrowImageError();
                }
            }
            else if (!await azure.CheckImageIsExist(member.SignImageUrl))
            {                
                member.SignImageUrl = null;
                ErrorHelper.ThrowImageError();
            }

            // A BirthDay with a nonzero hour is moved forward by the hours left in its day: 16:00
            // gains 8 hours and 05:00 gains 19, so both reach 00:00 of the next day when minutes
            // and seconds are zero. Hour 0 is left unchanged.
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

            string preRegisterUrl = AppData.ApiUrl + "/v6.0/PreRegister";
            // Newtonsoft serializes the whole member, including the image names set above.
            var content = new StringContent(JsonConvert.SerializeObject(member), Encoding.UTF8, "application/json");
            
            HttpResponseMessage response = await client.PostAsync(preRegisterUrl, content);
            string result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }


        public async Task<Result> HasPreRegister()
        {
            // t and hash come from the same moment and are both sent; the hash input joins the
            // fixed prefix, t, DeviceID and the fixed suffix in that order.
            double t = Tool.GetUnixTime();
            string device_id = AppData.DeviceID;
            int country_id = AppData.Language;
            string hash = Tool.MD5Encrypt("5678" + t.ToString() + AppData.DeviceID + "1234");

            string url = string.Format("{0}/v3.0/HasPreRegister/?device_id={1}&country_id={2}&t={3}&hash={4}", AppData.ApiUrl, device_id, country_id, t, hash);
            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }


        public async Task<bool> CheckCanConnectTW()
        {
            double t = Tool.GetUnixTime();
            // The hash input lists its fields in this order: t, version, platform, device ID,
            // device token, login token.
            string hash = Tool.MD5Encrypt("5678" + t.ToString() + AppData.Version + Device.RuntimePlatform + AppData.DeviceID + AppData.DeviceToken + AppData.LoginToken + "1234");
            string url = string.Format("{0}/v6.0/Init/{1}?t={2}&hash={3}&version={4}&platform={5}&device_id={6}&token={7}", AppData.ApiUrlForTawainIP, AppData.LoginToken, t, hash, AppData.Version, Device.RuntimePlatform, AppData.DeviceID, AppData.DeviceToken);
            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();
            // Only the status code decides the result: any success status gives true.
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }           
        }


        public async Task<Result> CheckIPLocation()
        {
            double t = Tool.GetUnixTime();
            // Here the hash covers only the language value, while t is also sent in the query.
            string hash = Tool.MD5Encrypt("5678" + AppData.Language.ToString() + "1234");

            // This call goes to PreRegisterApiUrl rather than ApiUrl.
            string url = string.Format("{0}/v6.0/CheckIPLocation/?country_id={1}&t={2}&hash={3}", AppData.PreRegisterApiUrl, AppData.Language, t, hash);
            HttpResponseMessage response = await client.GetAsync(url);
            string result = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Result>(result);
            }
            return null;
        }
    }
}
