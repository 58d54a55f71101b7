/*
 * Copies a stream into a byte array by reading 16 KB (16,384-byte) chunks asynchronously until
 * ReadAsync returns 0; the input is read to its end but is not disposed here.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace BelveVel.Service
{
    public static class ImageConverter
    {
        public static async Task<byte[]> ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
