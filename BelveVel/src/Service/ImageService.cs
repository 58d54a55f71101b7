/*
 * Downloads a file from a URL with a per-instance HttpClient (60-second timeout, JSON accept
 * header). It hands the response stream to the platform IFileService, which saves it under a new
 * GUID name in "temp", and returns whatever SavePicture returns.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using System.Net.Http;
using Newtonsoft.Json;
using BelveVel.Models;
using Xamarin.Forms;
using Xamarin.Essentials;
using BelveVel.Service;
using System.IO;

namespace BelveVel.Service
{
    public class ImageService
    {
        HttpClient client;
        public ImageService()
        {
            client = new HttpClient();
            client.Timeout = TimeSpan.FromMilliseconds(60000);
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<string> SaveImageByUrl(string url)
        {
            try
            {
                // A null URL becomes an empty string; a non-success status gives "", and any
                // exception from the request or the save is caught below and also gives "".
                string postURL = url == null ? "" : url;
                HttpResponseMessage response = await client.GetAsync(postURL);
                // GetAsync buffers the whole body by default, so reading it as a string first
                // still leaves it readable as a stream.
                string result = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    Stream stream = await response.Content.ReadAsStreamAsync();
                    return DependencyService.Get<IFileService>().SavePicture(Guid.NewGuid().ToString(), stream,"temp");
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }
}
