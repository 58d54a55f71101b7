/*
 * Runs as a scheduled job that fetches the signed-in user's messages and posts each one as a
 * notification. OnStartJob moves the work to a thread-pool task and returns true. That task calls
 * JobFinished when it is done, asking for a reschedule whether it succeeded or failed. Each
 * notification opens MainActivity with source 2, and messages that carry a token are reported back
 * as received. JobSchedulerHelpers adds an extension that builds a JobInfo.Builder for a given
 * JobService type and job ID.
 */
using System;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using BelveVel.Models;
using BelveVel.Service;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace BelveVel.Droid.Service
{
    [Service(Name = "com.brirafen.garbevia.messagejob", Permission = "android.permission.BIND_JOB_SERVICE")]
    public class MessageJob : JobService
    {
        public MessageJob()
        {
            
        }

        public override bool OnStartJob(JobParameters @params)
        {
            try
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        // Without a login token nothing is fetched, but JobFinished is still
                        // called below.
                        if (!string.IsNullOrEmpty(AppData.LoginToken))
                        {
                            Data6Service data6 = new Data6Service();
                            var result = data6.LoadMessagesList(AppData.LoginToken);
                            // Only a response with code "0000" is treated as success.
                            if (result != null && result.code == "0000")
                            {
                                var intent = new Intent(this, typeof(MainActivity));
                                intent.PutExtra("source", 2);
                                // One PendingIntent, with no message-specific extras, is shared by
                                // every notification in this batch.
                                var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);
                                var notificationManager = NotificationManager.FromContext(this);

                                // If data is not a JArray, the cast yields null, the loop throws,
                                // and the catch below logs the error.
                                var resultArray = result.data as JArray;
                                foreach (JToken v in resultArray)
                                {
                                    string _title = v["title"]?.ToString();
                                    string content = v["content"]?.ToString();
                                    string token = v["token"]?.ToString();
                                    var notificationBuilder = new NotificationCompat.Builder(this, AppConstants.NotificationChannelName)
                                        .SetContentTitle(_title)
                                        .SetSmallIcon(Resource.Mipmap.ic_logo)
                                        .SetContentText(content)
                                        .SetAutoCancel(true)                    //通知可被點擊
                                        .SetShowWhen(false)
                                        .SetContentIntent(pendingIntent);

                                    if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
                                    {
                                        notificationBuilder.SetChannelId(AppConstants.NotificationChannelName);
                                    }

                                    // Every message uses notification ID 0, so when three messages
                                    // arrive, only the last one stays on screen.
                                    notificationManager.Notify(0, notificationBuilder.Build());
                                    if (!string.IsNullOrEmpty(token))
                                        data6.MsgReceive(AppData.DeviceID, 2, token);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    JobFinished(@params, true);
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Returning false tells the system not to reschedule the job when it is stopped before it
        /// finishes.
        /// </summary>
        public override bool OnStopJob(JobParameters @params)
        {
            return false;
        }
    }

    public static class JobSchedulerHelpers
    {
        /// <summary>
        /// jobId identifies the job to the scheduler; the returned builder is null if building
        /// fails.
        /// </summary>
        public static JobInfo.Builder CreateJobBuilderUsingJobId<T>(this Context context, int jobId) where T : JobService
        {
            try
            {
                var jobService = Java.Lang.Class.FromType(typeof(T));
                var serviceName = new ComponentName(context, jobService);
                return new JobInfo.Builder(jobId, serviceName);

            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
            return null;
        }
    }
}
