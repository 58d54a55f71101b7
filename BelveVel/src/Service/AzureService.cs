/*
 * Uploads images to, and inspects them in, the "tempimage" container of Azure Blob Storage. Each
 * method builds a new BlobServiceClient and BlobClient for the given blob name from the connection
 * string held by the instance. Uploads are sent with content type image/jpeg and report success
 * only on HTTP 201. CheckImageAsync compares a stored blob's length and MD5 with values from the
 * caller, and GetMD5 produces an MD5 in the same Base64 form, so the caller can hash its bytes
 * before or after an upload and compare.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace BelveVel.Service
{
    public class AzureService
    {
        /// <summary>
        /// Read from AppData once, when the instance is created; a later change to
        /// AppData.AzureConnectionString does not reach an existing instance.
        /// </summary>
        string blobConnString = BelveVel.Models.AppData.AzureConnectionString;
        public AzureService()
        {
        }

        /// <summary>
        /// Upload Image to Azure.
        /// </summary>
        /// <param name="images"></param>
        /// <returns></returns>
        public async Task<bool> UploadImageAsync(Stream images, string fileName)
        {
            BlobClient blob = new BlobServiceClient(blobConnString).GetBlobContainerClient("tempimage").GetBlobClient(fileName);
            var option = new BlobUploadOptions
            {
                HttpHeaders = new BlobHttpHeaders
                {
                    ContentType = "image/jpeg"
                }
            };
            var response = await blob.UploadAsync(images, option);

            // Only status 201 (Created) gives true; any other status, or a missing raw response,
            // gives false.
            if (response != null && response.GetRawResponse() != null && response.GetRawResponse().Status == 201)
            { return true; }
            else
            { return false; }

        }

        /// <summary>
        /// Blocking counterpart of UploadImageAsync, with the same container, content type and 201
        /// rule.
        /// </summary>
        public bool UploadImage(Stream images, string fileName)
        {
            BlobClient blob = new BlobServiceClient(blobConnString).GetBlobContainerClient("tempimage").GetBlobClient(fileName);
            var option = new BlobUploadOptions
            {
                HttpHeaders = new BlobHttpHeaders
                {
                    ContentType = "image/jpeg"
                }
            };
            var response = blob.Upload(images, option);

            if (response != null && response.GetRawResponse() != null && response.GetRawResponse().Status == 201)
            { return true; }
            else
            { return false; }

        }

        /// <summary>
        ///  Check File Is Exist
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<bool> CheckImageIsExist(string fileName)
        {
            BlobClient blob = new BlobServiceClient(blobConnString).GetBlobContainerClient("tempimage").GetBlobClient(fileName);
            var result = await blob.ExistsAsync();
            // The cast turns the Response<bool> from ExistsAsync into its bool value.
            return (bool)result;
        }

        /// <summary>
        /// Check file once more
        /// </summary>
        /// <param name="md5"></param> 
        /// <param name="length"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<bool> CheckImageAsync(string md5, long length, string fileName)
        {
            BlobContainerClient blobContainerClient = new BlobServiceClient(blobConnString).GetBlobContainerClient("tempimage");
            BlobClient blobClient = blobContainerClient.GetBlobClient(fileName);

            // A missing blob returns false without fetching properties.
            if ((bool)await blobClient.ExistsAsync())
            {
                var properties = await blobClient.GetPropertiesAsync();
                string base64 = Convert.ToBase64String(properties.Value.ContentHash);

                // The length check comes first, so a size mismatch returns false before the hashes
                // are compared.
                if (properties.Value.ContentLength != length)
                {
                    return false;
                }
                else
                {
                    // md5 must be Base64 text of the raw 16-byte digest, as GetMD5 returns, not
                    // hex.
                    if (md5 == base64)
                    {
                        return true;
                    }
                }
            }
            else
            { return false; }
            // Reached when the lengths match but the hashes differ.
            return false;
        }

        /// <summary>
        /// Returns the MD5 digest of bytes as Base64. A 16-byte digest always gives 24 characters
        /// ending in "==".
        /// </summary>
        public string GetMD5(byte[] bytes)
        {
            MD5CryptoServiceProvider md = new MD5CryptoServiceProvider();
            return Convert.ToBase64String(md.ComputeHash(bytes));
        }


    }
}
