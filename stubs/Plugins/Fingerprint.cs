// Stand-in for Plugin.Fingerprint: a device whose owner passes; tests can make the check fail or the sensor absent.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum AuthenticationType { None, Fingerprint, Face }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; internal set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<AuthenticationType> GetAuthenticationTypeAsync();
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static bool Available { get; set; } = true;
        public static bool OwnerPasses { get; set; } = true;
        public static AuthenticationType SensorType { get; set; } = AuthenticationType.Fingerprint;
        public static IFingerprint Current { get; } = new FingerprintImplementation();
        internal static Func<object> ActivityResolver;

        public static void SetCurrentActivityResolver(Func<object> resolver) => ActivityResolver = resolver;
    }

    class FingerprintImplementation : IFingerprint
    {
        /// <summary>
        /// Returns the Available flag and ignores allowAlternativeAuthentication, where the plugin
        /// checks the device's sensor and enrolment.
        /// </summary>
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(CrossFingerprint.Available);

        public Task<AuthenticationType> GetAuthenticationTypeAsync() =>
            Task.FromResult(CrossFingerprint.Available ? CrossFingerprint.SensorType : AuthenticationType.None);

        /// <summary>
        /// Answers at once with no prompt and ignores the cancellation token, where the plugin
        /// waits on the system biometric dialog.
        /// </summary>
        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            var ok = CrossFingerprint.Available && CrossFingerprint.OwnerPasses;
            Console.Error.WriteLine($"[Fingerprint] {authRequestConfig.Title}: {authRequestConfig.Reason} -> {(ok ? "passed" : "failed")}");
            return Task.FromResult(new FingerprintAuthenticationResult { Authenticated = ok });
        }
    }
}
