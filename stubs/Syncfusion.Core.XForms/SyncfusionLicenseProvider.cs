// Stand-in for Syncfusion.Licensing: no key is validated here, so the controls run unlicensed and nothing is blocked.
using System.Diagnostics;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static string Status { get; private set; } = "unlicensed";

        public static void RegisterLicense(string licenseKey)
        {
            Status = "unlicensed";
            Debug.WriteLine("Syncfusion: licence key not validated, running unlicensed");
        }
    }
}
