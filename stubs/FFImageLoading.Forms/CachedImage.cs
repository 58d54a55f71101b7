// Stand-in for FFImageLoading.Forms: CachedImage as a plain Forms Image, data-URL image sources and the renderer's Init.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Work
{
    public interface ITransformation { }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty CacheTypeProperty = BindableProperty.Create(nameof(CacheType), typeof(CacheType), typeof(CachedImage), CacheType.All);
        public CacheType CacheType { get => (CacheType)GetValue(CacheTypeProperty); set => SetValue(CacheTypeProperty, value); }
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();
    }

    // Serves the bytes of a "data:[type][;base64],payload" URL as an image stream.
    public class DataUrlImageSource : StreamImageSource
    {
        public DataUrlImageSource(string dataUrl)
        {
            DataUrl = dataUrl;
            Stream = token => Task.FromResult(Decode());
        }

        public string DataUrl { get; }

        public override string ToString() => DataUrl;

        Stream Decode()
        {
            int comma = DataUrl?.IndexOf(',') ?? -1;
            if (comma < 0 || !DataUrl.StartsWith("data:", StringComparison.OrdinalIgnoreCase)) return null;
            var payload = DataUrl.Substring(comma + 1);
            var bytes = DataUrl.Substring(0, comma).EndsWith(";base64", StringComparison.OrdinalIgnoreCase) ? Convert.FromBase64String(payload) : Encoding.UTF8.GetBytes(Uri.UnescapeDataString(payload));
            return new MemoryStream(bytes);
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    // CachedImage is a Forms Image here, so the platform's image handling draws it; Init only records the choice.
    public static class CachedImageRenderer
    {
        public static bool? FastRenderer { get; private set; }
        public static void Init(bool? enableFastRenderer) => FastRenderer = enableFastRenderer;
    }
}
