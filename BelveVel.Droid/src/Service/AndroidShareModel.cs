/*
 * Shares a plain-text message through the Android chooser: a send intent carries the text, is
 * wrapped in a chooser and started from the application context, and no result is read back.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Environment = System.Environment;

using Xamarin.Forms;

using BelveVel.Service;


[assembly: Xamarin.Forms.Dependency(typeof(BelveVel.Droid.Service.AndroidShareModel))]
namespace BelveVel.Droid.Service
{
    public class AndroidShareModel : IShareModel
    {
        public void Shared(string msg)
        {
            var share = new Intent(Intent.ActionSend);
            share.AddFlags(ActivityFlags.NewTask);
            share.AddFlags(ActivityFlags.MultipleTask);

            share.SetType("text/plain");
            share.PutExtra(Intent.ExtraText, msg);
            var chooser = Intent.CreateChooser(share, "Shared");
            // The chooser gets NewTask too because it is started from the application context
            // rather than from an activity.
            chooser.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(chooser);
        }
    }
}
