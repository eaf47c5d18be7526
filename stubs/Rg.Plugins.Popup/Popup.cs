// Stand-in for Rg.Plugins.Popup, which is not served here: only the members that EvraRix calls.
// A popup opens over the current page as a modal push on the app's navigation, and closes with a pop.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Pages;

    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public Task PushAsync(PopupPage page) => Application.Current.MainPage.Navigation.PushModalAsync(page);

        public Task PopAsync() => Application.Current.MainPage.Navigation.PopModalAsync();
    }
}
