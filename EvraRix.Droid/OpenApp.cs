/*
 * Provides the Android side of IOpenApp through the Xamarin.Forms dependency service. It returns
 * the push token that SplashScreen saved, opens the calendar editor prefilled with an event, and
 * switches MainActivity's theme by colour name. DateTimeToNativeDate turns .NET times into the
 * epoch milliseconds the calendar extras need.
 */
using System;
using Android.Content;
using Android.Provider;
using Xamarin.Essentials;
using Xamarin.Forms;
using EvraRix.Droid;
using EvraRix.Models;

[assembly: Xamarin.Forms.Dependency(typeof(OpenApp))]
namespace EvraRix.Droid
{
    public class OpenApp : IOpenApp
    {
        public OpenApp()
        {
        }

        public string DeviceToken()
        {
            var token = string.Empty;
            using (var pref = MainActivity.Instance.GetSharedPreferences("solrizo.preferences", FileCreationMode.Private))
            {
                // Returns an empty string when SplashScreen has not yet saved a token.
                token = pref.GetString("registration_id", "");
            }
            Android.Util.Log.Debug("OpenApp", "Device token: " + token);
            return token;
        }
        public void OpenCalendar(string Title, string Description, string Adress, DateTime StartMillis, DateTime EndMillis)
        {
            var ctx = Forms.Context;
            try
            {
                // Any exception is ignored, including the one raised when no app handles the
                // calendar event intent, so the call then does nothing.
                var calIntent = new Intent(Intent.ActionEdit);
                calIntent.SetType("vnd.android.cursor.item/event");
                calIntent.PutExtra("title", Title);
                calIntent.PutExtra("description", Description);
                calIntent.PutExtra("beginTime", DateTimeToNativeDate(StartMillis).Time);
                calIntent.PutExtra("endTime", DateTimeToNativeDate(EndMillis).Time);
                calIntent.PutExtra("eventLocation", Adress);

                ctx.StartActivity(calIntent);
            }
            catch (Exception)
            {

            }
        }
        public void SetTheme(string ThemeName)
        {
            // Names match exactly and case-sensitively. Any other name, including null, falls back
            // to AppTheme.
            switch (ThemeName)
            {
                case "laranja":
                    MainActivity.Instance.SetTheme(Resource.Style.AppThemeLaranja);
                    break;
                case "azul":
                    MainActivity.Instance.SetTheme(Resource.Style.AppThemeAzul);
                    break;
                case "vermelho":
                    MainActivity.Instance.SetTheme(Resource.Style.AppThemeVermelho);
                    break;
                case "amarelo":
                    MainActivity.Instance.SetTheme(Resource.Style.AppThemeAmarelo);
                    break;
                default:
                    MainActivity.Instance.SetTheme(Resource.Style.AppTheme);
                    break;
            }
        }

        public static Java.Util.Date DateTimeToNativeDate(DateTime date)
        {
            // A Local or Unspecified DateTime is treated as local time before conversion. For
            // example, 1970-01-01 00:00:01 UTC gives 1000 milliseconds.
            var millis = (long)date.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0,
            DateTimeKind.Utc)).TotalMilliseconds;
            return new Java.Util.Date(millis);
        }
    }
}
