/*
 * Interface that uses C# default members and Xamarin.Essentials to open a browser, the phone
 * dialer, an email draft, a map location, and Facebook or Twitter profiles. DeviceToken,
 * OpenCalendar and SetTheme have no body, so each implementing type must provide them. Register
 * and UnRegister do nothing by default.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraRix
{
    public interface IOpenApp
    {

		public async void OpenBrowser(string URL)
		{
			await Browser.OpenAsync(URL);
		}

		public void OpenDial(string number)
		{
			PhoneDialer.Open(number);
		}

		public async void OpenFacebook(string PageID, string UserName)
		{
			var facebookUrl = "fb://page/" + PageID;
			var browserUrl = "https://www.facebook.com" + UserName;

			// Tries the native app link first; only when no app accepts it does the method fall
			// back to the web address.
			if (await Launcher.TryOpenAsync(facebookUrl))
				return;


			await Launcher.OpenAsync(browserUrl);
			await Browser.OpenAsync(browserUrl);

		}

		public async void OpenMail(string To, string Subject)
		{
			await Email.ComposeAsync(new EmailMessage
			{
				To = new List<string> { To },
				Subject = Subject
			});
		}

		public async void OpenMaps(string Nome, string Address)
		{
			Location location = null;
			// An empty address skips geocoding. Otherwise the first geocoded match is used, and
			// when there is no match the method returns without opening a map.
			if (!string.IsNullOrEmpty(Address))
			{
				var locations = await Geocoding.GetLocationsAsync(Address);
				location = locations?.FirstOrDefault();
			}

			if (location == null)
				return;

			await location.OpenMapsAsync();
		}

		public async void OpenTwitter(string userId, string profileName)
		{
			var twitterUrl = "twitter://user?id=" + userId;
			var browserUrl = "http://twitter.com" + profileName;
			// Same pattern as OpenFacebook: the app link is tried first, and the web URL is opened
			// only if that fails.
			if (await Launcher.TryOpenAsync(twitterUrl))
				return;
			await Launcher.OpenAsync(browserUrl);
		}
		public void UnRegister() { }
		public void Register() { }
		string DeviceToken();
		void OpenCalendar(string Title, string Description, string Adress, System.DateTime StartMillis, System.DateTime EndMillis);
		void SetTheme(string ThemeName);
	}
}
