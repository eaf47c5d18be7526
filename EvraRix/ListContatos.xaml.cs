/*
 * Code-behind that builds the page's XAML layout and immediately clears any list selection, so
 * tapped rows never stay highlighted.
 */
using Xamarin.Forms;

namespace EvraRix
{
    public partial class ListContatos : ContentPage
    {
        public ListContatos()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            lstContato.ItemSelected += (s, e) =>
            {
                // Clearing re-raises ItemSelected with a null item; setting null again changes
                // nothing, so it stops.
                lstContato.SelectedItem = null;
            };
        }
    }
}
