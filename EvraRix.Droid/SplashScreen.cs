/*
 * Serves as the launcher activity that shows the splash theme while it fetches the Firebase
 * instance token. The fetch completes asynchronously and calls OnComplete on this activity. On
 * success, the token is saved under registration_id in solrizo.preferences, where
 * OpenApp.DeviceToken reads it. Either way, MainActivity is started next.
 */
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Firebase.Iid;

namespace EvraRix.Droid
{
    /// <summary>
    /// NoHistory removes the splash from the back stack, so Back from MainActivity does not return
    /// here.
    /// </summary>
    [Activity(Label = "SolriZo", Icon = "@drawable/ic_launcher", MainLauncher = true, Theme = "@style/Theme.Splash", NoHistory = true)]
    public class SplashScreen : Activity, IOnCompleteListener
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //get actual token
            GetRegistrationId();
        }

        protected void GetRegistrationId()
        {
            // Registers this activity as the completion listener, so OnComplete runs when the task
            // finishes.
            FirebaseInstanceId.Instance.GetInstanceId().AddOnCompleteListener(this);
        }

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            // On failure MainActivity starts without a new token, so the splash does not stay on
            // screen.
            if (!task.IsSuccessful)
            {
                Log.Debug("SPLASH", "Falha ao inicar servico de token");
                StartActivity(new Intent(this, typeof(MainActivity)));
                return;
            }

            //save token on shared preferences
            var token = task.Result.JavaCast<IInstanceIdResult>().Token;
            using (var pref = GetSharedPreferences("solrizo.preferences", FileCreationMode.Private))
            {
                using (var prefEditor = pref.Edit())
                {
                    prefEditor.PutString("registration_id", token);
                    // Apply saves in the background, so MainActivity may start before the write
                    // reaches disk.
                    prefEditor.Apply();
                }
            }
            //start main activity
            var intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
        }
    }
}
