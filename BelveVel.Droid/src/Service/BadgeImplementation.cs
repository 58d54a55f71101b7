/*
 * Registers an IBadge implementation that has no members of its own with the Forms dependency
 * service; the two other classes are empty.
 */
using BelveVel.Droid.Service;
using BelveVel.Service;

using Android.Content.PM;

[assembly: Xamarin.Forms.Dependency(typeof(BelveVel.Droid.Service.BadgeImplementation))]
namespace BelveVel.Droid.Service
{
    public class BadgeImplementation : IBadge
    {
        public BadgeImplementation() { }
    }

    public class BadgeProviderFactory
    {
    }

    public class BadgeProvider
    {
    }
}
