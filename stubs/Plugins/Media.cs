// Stand-in for Plugin.Media (Xam.Plugin.Media): camera and gallery hand back a blank placeholder PNG.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Medium, Full, MaxWidthHeight }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile
    {
        readonly string path;

        public MediaFile(string path) => this.path = path;

        public Stream GetStream() => File.OpenRead(path);
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static bool UserCancels { get; set; }
        public static IMedia Current { get; } = new MediaImplementation();
    }

    class MediaImplementation : IMedia
    {
        /// <summary>
        /// Always true here, where the plugin checks the device.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default) =>
            Photo(options?.PhotoSize ?? PhotoSize.Full, token);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default) =>
            Photo(options?.PhotoSize ?? PhotoSize.Full, token);

        static Task<MediaFile> Photo(PhotoSize size, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            if (CrossMedia.UserCancels)
                return Task.FromResult<MediaFile>(null);
            // Every image is white, 320x240 for Medium and 640x480 otherwise, and
            // CompressionQuality is ignored; the plugin returns the actual photo and scales Medium
            // to half its size.
            int w = size == PhotoSize.Medium ? 320 : 640;
            var dir = Path.Combine(Path.GetTempPath(), "Plugin.Media");
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "IMG_" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(path, Plugins.Png.Solid(w, w * 3 / 4, 255, 255, 255));
            return Task.FromResult(new MediaFile(path));
        }
    }
}
