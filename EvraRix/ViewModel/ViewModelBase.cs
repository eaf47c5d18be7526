using System.ComponentModel;
using EvraRix.Models.Service;
using EvraRix.Services;
using EvraRix.ViewModel.Service;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    /// <summary>
    /// Base of every view model: change notification for the bindings and the services that the
    /// view models share.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties
        public bool UserOn { get; set; }

        public RequestService Service { get; } = new RequestService();

        public INavigationService NavigationService => DependencyService.Get<INavigationService>();

        public IDataUtil DataUtil => DependencyService.Get<IDataUtil>();
        #endregion

        public void NotifyPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Adds the model that the view model shows, a new one until a caller sets it.
    /// </summary>
    public class ViewModelBase<TModel> : ViewModelBase where TModel : new()
    {
        public TModel Model { get; set; } = new TModel();
    }
}
