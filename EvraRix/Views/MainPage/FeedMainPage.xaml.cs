using System;
using EvraRix.ViewModel;
using EvraRix.ViewModel.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraRix.Views.MainPage
{
    /// <summary>
    /// The menu and, as Detail, the navigation of the chosen screen; it starts at HomePage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedMainPage : FlyoutPage
    {
        public FeedMainPage()
        {
            InitializeComponent();
            // Logo and bar follow the signed-in user's theme, grey for a visitor.
            imgLogo.Source = App.GetIconMenu();
            navDetail.BarBackgroundColor = Color.FromHex(App.GetColor());
        }

        /// <summary>
        /// Each menu button carries the page it opens; the menu closes once it shows.
        /// </summary>
        void Menu_Clicked(object sender, EventArgs e)
        {
            DependencyService.Get<INavigationService>().ChangeDetailPage<ViewModelBase>((Type)((Button)sender).CommandParameter);
            IsPresented = false;
        }
    }
}
