using System;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using EvraRix.Droid.Notifications;
using EvraRix.Models;
using SQLite;

namespace EvraRix.Droid
{
    /// <summary>
    /// Started by SplashScreen once the device token is saved; hosts the Forms app on the local
    /// database, which FirebaseService opens too.
    /// </summary>
    [Activity(Label = "SolriZo", Icon = "@drawable/ic_launcher", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static MainActivity Instance { get; private set; }

        public static SQLiteConnection conn;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Instance = this;
            var dbPath = FileAccessHelper.GetLocalFilePath("solrizo.db3");
            if (conn == null)
                conn = new SQLiteConnection(dbPath, true);

            // The theme has to be set before the views are made: the stored user's, else the grey one.
            var openApp = new OpenApp();
            openApp.SetTheme(new UserRepository(dbPath).GetUser()?.Theme);

            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            UserDialogs.Init(this);
            Rg.Plugins.Popup.Popup.Init(this);
            CreateNotificationChannel();

            LoadApplication(new App(dbPath, openApp.DeviceToken()));
            OpenNotification(Intent);
        }

        /// <summary>
        /// A notification tapped while the app is open arrives here (single top).
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            OpenNotification(intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// FirebaseService puts the item's type and id in the notification's intent.
        /// </summary>
        void OpenNotification(Intent intent)
        {
            var contentType = intent?.GetStringExtra("contenttype");
            if (contentType != null && Guid.TryParse(intent.GetStringExtra("contentid"), out var contentId))
                App.NavigateTo(contentType, contentId);
        }

        /// <summary>
        /// From Android 8 on, notifications are posted to a channel, the one FirebaseService names.
        /// </summary>
        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;
            var channel = new NotificationChannel(FirebaseService.CHANNEL_ID, "SolriZo", NotificationImportance.Default);
            ((NotificationManager)GetSystemService(NotificationService)).CreateNotificationChannel(channel);
        }
    }
}
