// Stand-in for Xamarin.Essentials (device APIs the app calls; Platform is in the Android stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "";
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
    }

    /// <summary>
    /// These values are fixed and settable here, while in Xamarin.Essentials they are read-only and
    /// come from the device.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Model { get; set; } = "AndroidHost";
        public static string Manufacturer { get; set; } = "generic";
        public static string Name { get; set; } = Environment.MachineName;
        public static string VersionString { get; set; } = "13";
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Android;

        public static Version Version =>
            System.Version.TryParse(VersionString, out var v) ? v : int.TryParse(VersionString, out var m) ? new Version(m, 0) : new Version(0, 0);
    }

    public static class AppInfo
    {
        static readonly Version entry = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0);

        public static string VersionString { get; set; } = $"{entry.Major}.{entry.Minor}.{Math.Max(entry.Build, 0)}";
        public static int SettingsShown { get; private set; }

        /// <summary>
        /// This only counts and logs, while Essentials opens the app's system settings page.
        /// </summary>
        public static void ShowSettingsUI()
        {
            SettingsShown++;
            Console.Error.WriteLine("[Essentials] app settings shown");
        }
    }

    public static class Launcher
    {
        static readonly List<Uri> opened = new List<Uri>();

        public static IList<Uri> Opened { get { lock (opened) return opened.ToArray(); } }

        public static Task OpenAsync(string uri) => OpenAsync(Parse(uri));

        /// <summary>
        /// The URI is recorded and logged instead of being handed to another app, as Essentials
        /// would do.
        /// </summary>
        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            lock (opened) opened.Add(uri);
            Console.Error.WriteLine("[Essentials] open " + uri);
            return Task.CompletedTask;
        }

        /// <summary>
        /// This answers from a fixed scheme list, while Essentials asks the OS whether any app can
        /// handle the URI.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri)
        {
            var u = Parse(uri);
            return Task.FromResult(Array.IndexOf(new[] { "http", "https", "tel", "mailto", "sms" }, u.Scheme) >= 0);
        }

        internal static Uri Parse(string uri) => string.IsNullOrWhiteSpace(uri) ? throw new ArgumentNullException(nameof(uri)) : new Uri(uri);
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => Launcher.OpenAsync(Launcher.Parse(uri));
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        static readonly Dictionary<Type, PermissionStatus> given = new Dictionary<Type, PermissionStatus>();

        public static PermissionStatus UserAnswer { get; set; } = PermissionStatus.Granted;

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (given) return Task.FromResult(given.TryGetValue(typeof(TPermission), out var s) ? s : PermissionStatus.Denied);
        }

        /// <summary>
        /// This gives UserAnswer without a prompt, while Essentials asks the user.
        /// </summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (given) given[typeof(TPermission)] = UserAnswer;
            return Task.FromResult(UserAnswer);
        }

        public abstract class BasePermission { }

        public class Camera : BasePermission { }
    }

    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Orientation = orientation;
        }

        public double Width { get; }
        public double Height { get; }
        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 2340, DisplayOrientation.Portrait);
    }

    public enum ScreenshotFormat { Png }

    public class ScreenshotResult
    {
        internal ScreenshotResult(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public Task<Stream> OpenReadAsync(ScreenshotFormat format = ScreenshotFormat.Png) =>
            Task.FromResult<Stream>(new MemoryStream(Plugins.Png.Solid(Width, Height, 255, 255, 255)));
    }

    public static class Screenshot
    {
        /// <summary>
        /// This returns a blank white image the size of MainDisplayInfo, not the screen's real
        /// pixels.
        /// </summary>
        public static Task<ScreenshotResult> CaptureAsync() =>
            Task.FromResult(new ScreenshotResult((int)DeviceDisplay.MainDisplayInfo.Width, (int)DeviceDisplay.MainDisplayInfo.Height));
    }

    /// <summary>
    /// This class is empty here, unlike Essentials' Clipboard, which has calls to get and set text.
    /// </summary>
    public static class Clipboard { }
}
