/*
 * Copies a stream into a file under the personal folder at Banner/<location> and returns the
 * file's full path. The folder is created if needed, and an existing file with the same name is
 * overwritten.
 */
using System;
using System.IO;
using BelveVel.Service;
using Environment = System.Environment;

[assembly: Xamarin.Forms.Dependency(typeof(BelveVel.Droid.Service.FileService))]
namespace BelveVel.Droid.Service
{
    public class FileService : IFileService
    {
        public string SavePicture(string name, Stream data, string location = "temp")
        {
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            documentsPath = Path.Combine(documentsPath, "Banner", location);
            Directory.CreateDirectory(documentsPath);
            string filePath = Path.Combine(documentsPath, name);
            // The buffer is sized from data.Length, so the stream must report its length.
            byte[] bArray = new byte[data.Length];

            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                // The caller's stream is disposed here and cannot be used after the call.
                using (data)
                {
                    data.Read(bArray, 0, (int)data.Length);
                }
                int length = bArray.Length;
                fs.Write(bArray, 0, length);
                return filePath;
            }
        }
    }
}
