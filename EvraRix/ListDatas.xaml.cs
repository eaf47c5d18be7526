/*
 * Page whose list drops each selection at once, so tapped rows never stay highlighted.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraRix
{
	public partial class ListDatas : ContentPage
	{
		public ListDatas ()
		{
			InitializeComponent ();

			this.lstData.ItemSelected += (s, e) => {
				// Setting null fires ItemSelected again; the handler just clears it again.
				this.lstData.SelectedItem = null;
			};

			NavigationPage.SetBackButtonTitle(this, string.Empty); 
		}
	}
}
