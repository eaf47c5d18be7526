using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using EvraRix.Models;
using EvraRix.Services;
using EvraRix.Views.MainPage;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    /// <summary>
    /// Configurações: the notification switches, the privacy policy and the sign-out.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        public SettingsViewModel()
        {
            Settings = App.UOW.SettingsRep.GetAllItems().Select(s => new SettingItemViewModel(s)).ToList();

            PoliticaDePrivacidade = new Command(() => DependencyService.Get<IOpenApp>().OpenBrowser($"{new Uri(RequestService.BaseAddress)}politica-de-privacidade"));

            // Signs out as a signed-out start does: local data wiped and sign-in shown.
            DisconnectCommand = new Command(() =>
            {
                App.RemoveAllEntities();
                App.LoginStatico = null;
                NavigationService.ChangeMainPage<ViewModelBase>(typeof(LoginView));
            });
        }

        #region Properties
        public List<SettingItemViewModel> Settings { get; set; }
        #endregion

        #region Commands
        public ICommand PoliticaDePrivacidade { get; set; }
        public ICommand DisconnectCommand { get; set; }
        #endregion
    }

    /// <summary>
    /// One notification type and its switch; turning it stores the value at once, since
    /// FirebaseService reads the Settings table to decide which pushes to keep.
    /// </summary>
    public class SettingItemViewModel : ViewModelBase<SettingsDTO>
    {
        public SettingItemViewModel(SettingsDTO model)
        {
            Model = model;
        }

        public string Description => Model.Description;

        public bool Value
        {
            get { return Model.Value; }
            set
            {
                Model.Value = value;
                App.UOW.SettingsRep.Update(Model);
                NotifyPropertyChange(nameof(Value));
            }
        }
    }
}
