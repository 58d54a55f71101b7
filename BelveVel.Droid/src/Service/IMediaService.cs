/*
 * Extends the shared media service with a default method that writes image bytes to the public
 * Pictures directory and then requests a media scan of the new file. The context comes from
 * CrossCurrentActivity, which must have a current activity when a save happens.
 */
using System;
using Plugin.CurrentActivity;

using Android.Content;
using Android.App;
using Android.Graphics;
using Android.Media;
using Java.IO;
using Android.Util;
using System.IO;
using Android.OS;
using BelveVel.Service;

namespace BelveVel.Droid.Service
{
    public interface IMediaService : BelveVel.Service.IMediaService
    {
        Context CurrentContext => CrossCurrentActivity.Current.Activity;

        void SaveImageFromByte(byte[] imageByte, string filename)
        {
            try
            {
                Java.IO.File file = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
                // The filename is joined to the Pictures path as given, and WriteAllBytes replaces
                // any existing file with the same name.
                string filePath = System.IO.Path.Combine(file.ToString(), filename);
                System.IO.File.WriteAllBytes(filePath, imageByte);

                // The scan broadcast makes the new file show up in galleries. All failures here
                // are passed on to the caller.
                Intent scanFileIntent = new Intent(Intent.ActionMediaScannerScanFile);
                scanFileIntent.SetData(Android.Net.Uri.FromFile(new Java.IO.File(filePath)));
                CurrentContext.SendBroadcast(scanFileIntent);
            }
            catch
            {
                throw;
            }
        }
    }
}
