/*
 * Implements INavigationService over Xamarin.Forms. Each page is created by type through
 * CreatePage, given the optional view model as its BindingContext, and then pushed, made the main
 * page or made the feed's Detail. Pushes and pops go through Navigation, which is worked out again
 * at each call, so they follow whatever main page ChangeMainPage or ChangeDetailPage last set.
 * Popups use Rg.Plugins.Popup's own stack instead.
 */
using System;
using System.Threading.Tasks;
using EvraRix.ViewModel;
using EvraRix.ViewModel.Service;
using EvraRix.Views.MainPage;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace EvraRix.Views.Service
{
    /// <summary>
    /// Pushes on the feed's Detail navigation when the main page is FeedMainPage, else on the app's
    /// navigation.
    /// </summary>
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// When the main page is FeedMainPage, pushes land in its Detail NavigationPage, so the
        /// menu stays reachable.
        /// </summary>
        INavigation Navigation => (Application.Current.MainPage as FeedMainPage)?.Detail.Navigation ?? Application.Current.MainPage.Navigation;

        #region Navegação
        public async Task NavigateTo<T>(Type view, T viewModel = null, bool modal = false) where T : ViewModelBase
        {
            var page = CreatePage(view, viewModel);
            // modal chooses the modal stack; Back must be called with the same flag to pop from
            // that stack.
            if (modal)
                await Navigation.PushModalAsync(page);
            else
                await Navigation.PushAsync(page);
        }

        public async Task Back(bool modal)
        {
            if (modal)
                await Navigation.PopModalAsync();
            else
                await Navigation.PopAsync();
        }

        public async Task BackToRoot() => await Navigation.PopToRootAsync();

        public void ChangeMainPage<T>(Type view, bool navPage = false, T viewModel = null) where T : ViewModelBase
        {
            var page = CreatePage(view, viewModel);
            // Without navPage the page is bare, and a later non-modal push on it fails on Android,
            // which needs a NavigationPage.
            Application.Current.MainPage = navPage ? new NavigationPage(page) : page;
        }

        /// <summary>
        /// The bar is coloured by the current theme, as App.NavigateTo does for a message.
        /// </summary>
        public void ChangeDetailPage<T>(Type view, T viewModel = null) where T : ViewModelBase
        {
            (Application.Current.MainPage as FeedMainPage).Detail = new NavigationPage(CreatePage(view, viewModel))
            {
                BarBackgroundColor = Color.FromHex(App.GetColor()),
                BarTextColor = Color.White,
                IconImageSource = "menu.png"
            };
        }
        #endregion

        #region Popup
        public async Task ShowPopup<T>(PopupPage popup, T viewModel = null) where T : ViewModelBase
        {
            // A null view model keeps whatever BindingContext the popup already has.
            if (viewModel != null)
                popup.BindingContext = viewModel;
            await PopupNavigation.Instance.PushAsync(popup);
        }

        public async Task ClosePopup() => await PopupNavigation.Instance.PopAsync();
        #endregion

        /// <summary>
        /// Makes the page from its type; a given view model becomes its BindingContext.
        /// </summary>
        static Page CreatePage(Type view, ViewModelBase viewModel)
        {
            // view must be a Page type with a public parameterless constructor, or this throws.
            var page = (Page)Activator.CreateInstance(view);
            if (viewModel != null)
                page.BindingContext = viewModel;
            return page;
        }
    }
}
