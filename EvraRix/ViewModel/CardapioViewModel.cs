/*
 * Keeps the menus of each unit in step with a remote service while showing locally cached data
 * first. The constructor loads units and their menus from the local repositories, then starts a
 * background LoadData; PullRefreshCommand runs LoadData again. LoadData asks only for changes
 * since the time in the "Cardapio" service log, stores new units, removals and menus, reloads all
 * of them from the repositories, updates the log, and then rebuilds MenuUnidade on the main
 * thread.
 */
using System.Collections.Generic;
using Acr.UserDialogs;
using System.Linq;
using EvraRix.Models;
using System.Windows.Input;
using System;
using System.Threading.Tasks;
using EvraRix.Services;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    public class CardapioViewModel : ViewModelBase<CardapioDTO>
    {
        List<MenuUnidadeViewModel> _menuUnidade;
        MenuUnidadeViewModel _selectedItem;
        private bool _showLoading;

        public CardapioViewModel()
        {
            // Cached menus are shown at once; unlike the calendar, this load does not touch
            // ShowLoading.
            GetAllDB();
            ShowLoading = true;
            Task.Run(async () =>
            {
                await LoadData().ConfigureAwait(false);
            });

            PullRefreshCommand = new Command((async () =>
            {
                // Set on the main thread because the command body may continue on a background
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ShowLoading = true;
                });
                await LoadData().ConfigureAwait(false);
            }));

        }

        async Task LoadData()
        {
            // With no log entry the sync asks for everything changed since this fixed start.
            DateTime lastUpdateDt = new DateTime(2015, 01, 01);
            ServiceLogsDTO LastUpdate = App.UOW.ServiceRep.GetByServiceName("Cardapio");
            if (LastUpdate != null)
            {
                // Stored already in Brasilia time, as dtNovaUltimaSync below.
                lastUpdateDt = LastUpdate.LastUpdate;
            }
            // Captured before the request, so the next sync asks for changes from before this one
            // was sent.
            DateTime dtNovaUltimaSync = DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow);
            await Service.CallService<CardapioDTO, CardapioDTO>($"api/cardapio/obter-cardapio?ultimaSincronizacao={lastUpdateDt:yyyy-MM-dd HH:mm:ss}", Model, RequestType.GET).ContinueWith((t) =>
            {
                if (t.IsFaulted == false && t.IsCanceled == false)
                {
                    App.UOW.MenuUnidadeRep.Insert(t.Result.Unidades);
                    // Removals come after the units are stored and before the menus of each unit
                    // are inserted.
                    App.UOW.MenuRep.Remove(t.Result.MenusRemovidos);
                    foreach (var item in t.Result.Unidades)
                    {
                        App.UOW.MenuRep.Insert(item.Menus);
                    }
                    // The response holds only changes, so the full list is read back from the
                    // repositories before it is shown.
                    Model.Unidades = App.UOW.MenuUnidadeRep.GetAllItems();
                    foreach (var item in Model.Unidades)
                    {
                        item.Menus = App.UOW.MenuRep.GetItemsByIdRel(item.Id);
                    }

                    // The log moves forward only on success, so after a failure the next sync asks
                    // again from the old time.
                    if (LastUpdate != null)
                    {
                        LastUpdate.LastUpdate = dtNovaUltimaSync;
                        App.UOW.ServiceRep.Update(LastUpdate);
                    }
                    else
                    {
                        App.UOW.ServiceRep.Insert(new ServiceLogsDTO()
                        {
                            Id = Guid.NewGuid(),
                            LastUpdate = dtNovaUltimaSync,
                            ServiceName = "Cardapio"
                        });
                    }

                    // The view is updated after the log, on the main thread, because bound
                    // properties change here.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SetValuesOnViewModel();
                        ShowLoading = false;
                    });
                }
                else
                {
                    // A failed sync keeps the cached menus, stops the loading indicator and says why.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ShowLoading = false;
                        // For a cancelled task the exception is null, so the alert shows no
                        // message.
                        UserDialogs.Instance.Alert(t.Exception?.InnerException?.Message, "", "OK");
                    });
                }
            });
        }

        /// <summary>
        /// Units are shown in ascending OrdemExibicao order; when Model.Unidades is null the old
        /// list is kept.
        /// </summary>
        void SetValuesOnViewModel()
        {
            if (Model.Unidades != null)
            {
                MenuUnidade = Model.Unidades.Select(m => new MenuUnidadeViewModel(m)).OrderBy(m => m.OrdemExibicao).ToList();
            }
        }

        void GetAllDB()
        {
            // Fills Model.Unidades so that LoadData and SetValuesOnViewModel work on the same
            // model.
            Model.Unidades = App.UOW.MenuUnidadeRep.GetAllItems();
            foreach (var item in Model.Unidades)
            {
                item.Menus = App.UOW.MenuRep.GetItemsByIdRel(item.Id);
            }

            SetValuesOnViewModel();
        }

        /// <summary>
        /// Comando para atualizar e mostrar carregando
        /// </summary>
        public ICommand PullRefreshCommand { get; set; }

        public List<MenuUnidadeViewModel> MenuUnidade
        {
            get { return _menuUnidade; }
            set
            {
                if (_menuUnidade != value)
                {
                    _menuUnidade = value;
                    NotifyPropertyChange(nameof(MenuUnidade));
                }
            }
        }

        public MenuUnidadeViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Null is ignored, so clearing the selection does not navigate; picking the same
                // unit again opens the detail again.
                if (value != null)
                {
                    _selectedItem = value;
                    NotifyPropertyChange(nameof(SelectedItem));
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Navigation is posted to the main thread, so it runs after the setter has
                        // returned and raised its change.
                        NavigationService.NavigateTo(typeof(CardapioDetail), value);
                    });
                }

            }
        }

        public bool ShowLoading
        {
            get { return _showLoading; }
            set { _showLoading = value; NotifyPropertyChange(nameof(ShowLoading)); }
        }
    }
}
