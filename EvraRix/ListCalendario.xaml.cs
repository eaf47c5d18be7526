/*
 * Code-behind page that loads its XAML layout and clears each list selection right after a tap.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraRix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListCalendario : ContentPage
	{
		public ListCalendario()
		{
			InitializeComponent();
			NavigationPage.SetBackButtonTitle(this, "");

			// Setting SelectedItem to null leaves no row highlighted and raises ItemSelected again
			// with a null item.
			lstCalendar.ItemSelected += (s, e) => { lstCalendar.SelectedItem = null; };

		}
	}
}
