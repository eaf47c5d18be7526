/*
 * A Xamarin.Forms page that loads its XAML layout, blanks the back-button title, and clears each
 * list selection right after it happens.
 */
using EvraRix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraRix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListCardapio : ContentPage
    {
        public ListCardapio()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            lstCardapio.ItemSelected += (s, e) =>
            {
                // Clearing the selection keeps no row highlighted, so tapping the same item again
                // raises ItemSelected again.
                lstCardapio.SelectedItem = null;
            };


        }
    }
}
