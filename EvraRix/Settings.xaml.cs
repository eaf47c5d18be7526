/*
 * Builds the page from its XAML and keeps the list view from holding on to a selected row.
 */
using EvraRix.ViewModel;
using Xamarin.Forms;

namespace EvraRix
{
    public partial class Settings : ContentPage
    {
        public Settings()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");

            // Clearing the selection here raises ItemSelected once more, this time with a null
            // item.
            listNotifyConfig.ItemSelected += (s, e) => listNotifyConfig.SelectedItem = null;
        }
    }
}
