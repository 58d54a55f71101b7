// Stand-in for Android.Graphics (drawn with SkiaSharp), Android.Hardware cameras, Android.Media and Android.Security.Keystore from Mono.Android.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    public enum Format
    {
        Unknown = 0
    }

    public enum ImageFormatType
    {
        Jpeg = 256
    }

    public sealed class Matrix : Java.Lang.Object
    {
        internal SKMatrix M = SKMatrix.Identity;

        public void SetRotate(float degrees) => M = SKMatrix.CreateRotationDegrees(degrees);
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        readonly SKBitmap sk;

        internal Bitmap(SKBitmap sk) => this.sk = sk;

        public int Width => sk.Width;
        public int Height => sk.Height;

        public enum CompressFormat
        {
            Jpeg,
            Png,
            Webp
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => CreateBitmap(source, x, y, width, height, null, false);

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
                throw new Java.Lang.RuntimeException("IllegalArgumentException: the area must lie inside the bitmap");
            var mx = m?.M ?? SKMatrix.Identity;
            var dst = mx.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(dst.Width), (int)Math.Round(dst.Height));
            using (var canvas = new SKCanvas(result))
            {
                canvas.Translate(-dst.Left, -dst.Top);
                canvas.Concat(ref mx);
                canvas.DrawBitmap(source.sk, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height));
            }
            return new Bitmap(result);
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var f = format == CompressFormat.Png ? SKEncodedImageFormat.Png : format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Webp;
            using (var image = SKImage.FromBitmap(sk))
            using (var data = image.Encode(f, quality))
            {
                data?.SaveTo(stream);
                return data != null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                sk.Dispose();
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (var s = new MemoryStream(data, offset, length))
                return Decode(s);
        }

        public static Bitmap DecodeResource(Resources res, int id)
        {
            using (var s = Resources.Open(id))
                return s == null ? null : Decode(s);
        }

        static Bitmap Decode(Stream s)
        {
            var sk = SKBitmap.Decode(s);
            return sk == null ? null : new Bitmap(sk);
        }
    }
}

namespace Android.Hardware
{
    using Android.Graphics;

    public sealed class Camera : Java.Lang.Object
    {
        Parameters parameters = new Parameters();

        Camera() { }

        /// <summary>
        /// Only ids 0 and 1 open here; on a device this depends on its cameras.
        /// </summary>
        public static Camera Open(int cameraId) => cameraId == 0 || cameraId == 1 ? new Camera() : throw new Java.Lang.RuntimeException("Fail to connect to camera service");

        public Parameters GetParameters() => parameters;
        public void SetParameters(Parameters @params) => parameters = @params;
        /// <summary>
        /// Nothing is freed and nothing tracks which cameras are open, so the same id can be opened
        /// again at any time; on Android, opening a camera that has not been released fails.
        /// </summary>
        public void Release() { }

        public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg)
        {
            shutter?.OnShutter();
            raw?.OnPictureTaken(null, this);
            if (jpeg == null)
                return;
            // The picture is a plain light-gray JPEG of PictureSize, made with no preview started;
            // a real camera returns the sensor image and needs a running preview.
            using (var bmp = new SKBitmap(parameters.PictureSize.Width, parameters.PictureSize.Height))
            {
                bmp.Erase(SKColors.LightGray);
                using (var image = SKImage.FromBitmap(bmp))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, parameters.JpegQuality))
                    jpeg.OnPictureTaken(data.ToArray(), this);
            }
        }

        public interface IPictureCallback
        {
            void OnPictureTaken(byte[] data, Camera camera);
        }

        public interface IShutterCallback
        {
            void OnShutter();
        }

        public sealed class Size : Java.Lang.Object
        {
            public Size(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }
            public int Height { get; }
        }

        public sealed class Parameters : Java.Lang.Object
        {
            public int JpegQuality { get; set; } = 90;
            public ImageFormatType PictureFormat { get; set; } = ImageFormatType.Jpeg;
            public Size PictureSize { get; private set; } = new Size(1600, 1200);
            public IList<Size> SupportedPreviewSizes { get; } = new[] { new Size(1920, 1080), new Size(1280, 720), new Size(640, 480) };

            public void SetPictureSize(int width, int height) => PictureSize = new Size(width, height);
        }
    }
}

namespace Android.Hardware.Camera2
{
    public sealed class CameraManager : Java.Lang.Object
    {
        internal CameraManager() { }

        /// <summary>
        /// The list is fixed, where the real call reports the device's cameras.
        /// </summary>
        public string[] GetCameraIdList() => new[] { "0", "1" };
    }
}

namespace Android.Media
{
    using Java.Nio;

    public sealed class ImageReader : Java.Lang.Object
    {
        readonly Queue<Image> images = new Queue<Image>();

        public Image AcquireNextImage()
        {
            lock (images)
                return images.Count > 0 ? images.Dequeue() : null;
        }

        public interface IOnImageAvailableListener
        {
            void OnImageAvailable(ImageReader reader);
        }
    }

    public sealed class Image : Java.Lang.Object
    {
        readonly Plane[] planes;

        internal Image(byte[] data) => planes = new[] { new Plane(ByteBuffer.Wrap(data)) };

        public Plane[] GetPlanes() => planes;
        /// <summary>
        /// Close does nothing and AcquireNextImage sets no limit; a real ImageReader reclaims
        /// closed images and throws once maxImages are held.
        /// </summary>
        public void Close() { }

        public sealed class Plane : Java.Lang.Object
        {
            internal Plane(ByteBuffer buffer) => Buffer = buffer;

            public ByteBuffer Buffer { get; }
        }
    }
}

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2
    }

    public static class KeyProperties
    {
        public const string BlockModeCbc = "CBC";
        public const string EncryptionPaddingPkcs7 = "PKCS7Padding";
        public const string KeyAlgorithmAes = "AES";
    }

    public sealed class KeyGenParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        public string KeystoreAlias { get; private set; }
        public KeyStorePurpose Purposes { get; private set; }
        public string[] BlockModes { get; private set; }
        public string[] EncryptionPaddings { get; private set; }
        public bool IsUserAuthenticationRequired { get; private set; }
        public int UserAuthenticationValidityDurationSeconds { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly KeyGenParameterSpec spec = new KeyGenParameterSpec();

            public Builder(string keystoreAlias, KeyStorePurpose purposes)
            {
                spec.KeystoreAlias = keystoreAlias;
                spec.Purposes = purposes;
            }

            public Builder SetBlockModes(params string[] blockModes)
            {
                spec.BlockModes = blockModes;
                return this;
            }

            public Builder SetEncryptionPaddings(params string[] paddings)
            {
                spec.EncryptionPaddings = paddings;
                return this;
            }

            public Builder SetUserAuthenticationRequired(bool required)
            {
                spec.IsUserAuthenticationRequired = required;
                return this;
            }

            public Builder SetUserAuthenticationValidityDurationSeconds(int seconds)
            {
                spec.UserAuthenticationValidityDurationSeconds = seconds;
                return this;
            }

            /// <summary>
            /// Every call returns the same spec object, and later setter calls change it; the real
            /// Build returns a new spec that cannot be changed.
            /// </summary>
            public KeyGenParameterSpec Build() => spec;
        }
    }
}
