using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraRix.Views.DetailPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");

            // Clearing the selection lets the same publication be opened again.
            lstFeed.ItemSelected += (s, e) => { lstFeed.SelectedItem = null; };
        }
    }
}
