/*
 * Turns each frame from an ImageReader into a cropped PNG byte array and raises Photo with it. The
 * bytes of the first plane are decoded as a bitmap and rotated by 90 or 270 degrees depending on
 * AppData.ARCPhotoType. The bitmap is then cropped with fractions from AppData.GetCameraCapture
 * for the device model, or with fixed fallback fractions. Any exception drops the frame silently,
 * and the image is closed in every case.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Media;
using Java.Nio;
using Xamarin.Essentials;
using BelveVel.Models;

namespace BelveVel.Droid.Views.Camera
{
    public class ImageAvailableListener : Java.Lang.Object, ImageReader.IOnImageAvailableListener
    {
        /// <summary>
        /// Raised with the PNG bytes of the cropped frame. It is not raised when there is no image
        /// or buffer, or when an error occurs.
        /// </summary>
        public event EventHandler<byte[]> Photo;
        public void OnImageAvailable(ImageReader reader)
        {
            Image image = null;
            try
            {
                image = reader?.AcquireNextImage();
                if (image == null)
                    return;

                // Only plane 0 is read, and its bytes are decoded below with BitmapFactory, so
                // that plane must hold a complete compressed image.
                ByteBuffer buff = image.GetPlanes()?[0].Buffer;
                if (buff == null)
                    return;

                byte[] imagedata = new byte[buff.Capacity()];
                buff.Get(imagedata);

                MemoryStream imagestream = new MemoryStream();
                imagestream.Position = 0;

                //MEMBUAT GAMBAR MENJADI HORIZONTAL
                Bitmap bmp = BitmapFactory.DecodeByteArray(imagedata, 0, imagedata.Length);

                int heights = 90;
                // Types 3 and 5 rotate by 270 degrees, and every other type rotates by 90.
                if(AppData.ARCPhotoType == 3 || AppData.ARCPhotoType == 5)
                {
                    heights = 270;
                }
                bmp = rotate(bmp, heights);

                int h = bmp.Height;
                int w = bmp.Width;

                int width;
                int height;
                int x;
                int y;
                // Types 1 and 2 use capture entry 0, type 4 uses entry 2, and all other types use
                // entry 1. For example, the type 1 fallback on a 1000x2000 rotated bitmap gives
                // width 880, height 840, x 100 and y 200.
                if (AppData.ARCPhotoType == 1 || AppData.ARCPhotoType == 2)
                {
                    AppCameraCapture capture = AppData.GetCameraCapture(DeviceInfo.Model, 0);
                    if(capture != null)
                    {
                        width = (int)(w * capture.width);
                        height = (int)(h * capture.height);
                        x = (int)(w * capture.x);
                        y = (int)(h * capture.y);
                    }
                    else
                    {
                        width = (int)(w * 0.88);
                        height = (int)(h * 0.42);
                        x = (int)(w * 0.10);
                        y = (int)(h * 0.10);
                    }
                }
                else if(AppData.ARCPhotoType == 4)
                {
                    AppCameraCapture capture = AppData.GetCameraCapture(DeviceInfo.Model, 2);
                    if (capture != null)
                    {
                        width = (int)(w * capture.width);
                        height = (int)(h * capture.height);
                        x = (int)(w * capture.x);
                        y = (int)(h * capture.y);
                    }
                    else
                    {
                        width = (int)(w * 0.88);
                        height = (int)(h * 0.42);
                        x = (int)(w * 0.10);
                        y = (int)(h * 0.10);
                    }
                }
                else
                {
                    AppCameraCapture capture = AppData.GetCameraCapture(DeviceInfo.Model, 1);
                    if (capture != null)
                    {
                        width = (int)(w * capture.width);
                        height = (int)(h * capture.height);
                        x = (int)(w * capture.x);
                        y = (int)(h * capture.y);
                    }
                    else
                    {
                        // The fallback for other types keeps the full width and the top 90 percent
                        // of the height.
                        width = w;
                        height = (int)(h * 0.90);
                        x = 0;
                        y = 0;
                    }
                }

                // CreateBitmap throws if x+width or y+height exceeds the bitmap, and the catch
                // turns that into a dropped frame. For example, fractions with x 0.2 and width
                // 0.88 overrun the width.
                Bitmap bmpCrop = Bitmap.CreateBitmap(bmp, x, y, width, height);

                // PNG is lossless, so the quality value 80 does not change the output.
                bmpCrop.Compress(Bitmap.CompressFormat.Png, 80, imagestream);
                bmpCrop.Dispose();
                bmpCrop = null;
                
                bmp.Dispose();
                bmp = null;

                imagedata = imagestream.ToArray();
                imagestream.Dispose();
                imagestream = null;

                Photo?.Invoke(this, imagedata);
                buff.Clear();
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Closing runs even on an early return or an error. Without it, the reader would
                // run out of images to hand out.
                image?.Close();
            }
        }

        /// <summary>
        /// Method to rotate a Bitmap
        /// </summary>
        public static Bitmap rotate(Bitmap bitmap, int degree)
        {
            int w = bitmap.Width;
            int h = bitmap.Height;

            Matrix mtx = new Matrix();
            mtx.SetRotate(degree);

            // Builds a new bitmap from the whole source area, transformed by the rotation matrix,
            // so width and height swap for 90 or 270 degrees.
            return Bitmap.CreateBitmap(bitmap, 0, 0, w, h, mtx, false);
        }
    }
}
