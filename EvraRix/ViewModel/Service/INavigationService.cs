using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace EvraRix.ViewModel.Service
{
    /// <summary>
    /// Contract for moving between pages: push or pop, optionally modal, return to the root,
    /// replace the main or detail page, and show or close popup pages. Each call can take an
    /// optional ViewModelBase view model.
    /// </summary>
    public interface INavigationService
    {
        Task NavigateTo<T>(System.Type view, T viewModel = null, bool modal = false)
            where T : ViewModelBase;
        Task Back(bool modal);
        Task BackToRoot();
        void ChangeMainPage<T>(System.Type view, bool navPage = false, T viewModel = null)
            where T : ViewModelBase;
        void ChangeDetailPage<T>(System.Type view, T viewModel = null)
            where T : ViewModelBase;

        Task ShowPopup<T>(PopupPage popup, T viewModel = null)
            where T : ViewModelBase;

        Task ClosePopup();
    }
}
