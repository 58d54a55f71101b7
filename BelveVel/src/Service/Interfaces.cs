/*
 * Contracts for device features that shared code calls without touching platform types:
 * lock-screen checks and screenshot blocking, camera capture, notification state, sharing,
 * attribution events, file saving, in-app review and install referrer lookup.
 * INotificationManager, IMediaService and IBadge declare no members.
 */
using System.IO;
using System.Threading.Tasks;

namespace BelveVel.Service
{
    public interface ISystemService
    {
        bool IsKeyguardSecure();
        Task<bool> ShowAuthenticationScreen();
        void LockScreenshot();
        void UnlockScreenshot();
        void OpenAppSettings(string path);
    }

    public interface ICameraService
    {
        /// <summary>
        /// The three capture variants take the same int type and differ only in result: none, the
        /// image bytes, or a string.
        /// </summary>
        Task TakePhotoAsync(int type);
        Task<byte[]> TakePhoto2Async(int type);
        Task<string> TakePhoto3Async(int type);
    }

    public interface INotificationsInterface
    {
        bool registeredForNotifications();
    }

    public interface IFacebookService
    {
        void Share(string url);
    }

    public interface IAppsfylerService
    {
        void Login(string uid);
        void Register(string lang);
    }

    public interface IFileService
    {
        string SavePicture(string name, Stream data, string location = "temp");
    }

    public interface INotificationManager
    {
    }

    public interface IMediaService
    {
    }

    public interface IInAppReview
    {
        void LaunchReview();
    }

    public interface IInstallService
    {
        string ReffInstallReferrer();
    }

    public interface IShareModel
    {
        void Shared(string msg);
    }

    public interface IBadge
    {
    }
}
