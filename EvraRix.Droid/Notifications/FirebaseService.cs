/*
 * Handles Firebase Cloud Messaging for the app: a new token is logged, and each incoming data
 * message may become a system notification. The content type, id, title and text come from the
 * message's data. The user's settings are loaded either through App.UOW or straight from the local
 * SQLite database. A notification is shown only when the setting for that content type is on or
 * the type is "mensagem". When an id is present, it is also added to the Intent and saved as a row
 * in notificacoes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Firebase.Messaging;
using EvraRix.Models;

namespace EvraRix.Droid.Notifications
{
    
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT", "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService
    {
        public static readonly string CHANNEL_ID = "main_channel";

        const string TAG = "FirebaseService";

        public override void OnNewToken(string token)
        {
            Android.Util.Log.Debug(TAG, "Refreshed token: " + token);
            SendRegistrationToServer(token);
        }

        public override void OnMessageReceived(RemoteMessage remoteMessage)
        {
            Android.Util.Log.Debug(TAG, "Firebase message received");
            // A key missing from the payload, as in a notification-only message, reads as null,
            // and a missing type as "", which no setting matches.
            var contentType = remoteMessage.Data.TryGetValue("contenttype", out var tipo) ? tipo : "";
            remoteMessage.Data.TryGetValue("contentid", out var id);
            remoteMessage.Data.TryGetValue("title", out var title);
            remoteMessage.Data.TryGetValue("message", out var message);

            // The tap opens MainActivity with the content type as an extra. The parent stack is
            // added so that Back follows the activity's declared parents.
            var intent = new Intent(this, typeof(MainActivity));
            var stackBuilder = AndroidX.Core.App.TaskStackBuilder.Create(ApplicationContext);
            stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(MainActivity)));
            intent.PutExtra("contenttype", contentType);
            
            List<SettingsDTO> settings = null;
            try
            {
                if (App.UOW != null)
                    settings = App.UOW.SettingsRep.GetAllItems();
                else
                {
                    // Opens the shared connection to solrizo.db3 on first use and keeps it in
                    // MainActivity.conn for later messages.
                    if (MainActivity.conn == null)
                        MainActivity.conn = new SQLite.SQLiteConnection(FileAccessHelper.GetLocalFilePath("solrizo.db3"), true);

                    settings = MainActivity.conn.Query<SettingsDTO>("select * from settings");
                }
                

                // With no settings rows, nothing is shown, not even a "mensagem".
                if (settings != null && settings.Count > 0)
                {
                    // The type is matched case-insensitively, so a payload type "Mensagem" still
                    // matches a "mensagem" setting or the fallback rule.
                    var setting = settings.FirstOrDefault(n => n.Type.ToLower() == contentType.ToLower());
                    if ((setting != null && setting.Value) || (contentType.ToLower() == "mensagem"))
                    {
                        if (!string.IsNullOrEmpty(id))
                        {
                            intent.PutExtra("contentid", id);
                            // The row is stored unread with a UTC timestamp.
                            MainActivity.conn.Execute("Insert into notificacoes (iditem, titulo, tipo, data, message, read) values (?,?,?,?,?,?)", id, title, contentType, DateTime.UtcNow, message, false);
                        }

                        stackBuilder.AddNextIntent(intent);
                        // UpdateCurrent replaces the extras of an existing pending intent with
                        // request code 0; Immutable is required from Android 12 on.
                        var pendingIntent = stackBuilder.GetPendingIntent(0, (int)(PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable));
                        CreateNotification(title, message, pendingIntent);
                        // Sets a flag the shared app code can read to know a notification arrived.
                        App.newNotification = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and that message gets no notification.
                Android.Util.Log.WriteLine(Android.Util.LogPriority.Error, "Notification", "Erro na notificação, segue log e mensagem: \n" + ex.Message + "\n" + ex.InnerException?.ToString());
            }
        }

        void CreateNotification(string title, string message, PendingIntent i)
        {
            var manager = GetSystemService(NotificationService) as NotificationManager;

            // On Android 8 and later, the channel with CHANNEL_ID must exist or the notification
            // is not shown. Auto-cancel removes it when tapped.
            var notificationBuilder = new NotificationCompat.Builder(this, CHANNEL_ID).SetAutoCancel(true)
                .SetContentIntent(i)
                .SetContentTitle(title)            
                .SetContentText(message)
                .SetSmallIcon(Resource.Drawable.ic_notification);

            // The fixed id 1 means each new notification replaces the one currently shown.
            manager.Notify(1, notificationBuilder.Build());
        }

        void SendRegistrationToServer(string token)
        {
        }
    }
}
