/*
 * Contacts list screen. The constructor fills ContatoUnidade from the local ContatoRep, then a
 * background sync asks the server for changes since the stored "Contato" log time. The sync
 * applies removals and insertions to the database, reloads everything from it and rebuilds the
 * list on the main thread, and pull to refresh runs the same sync. App.UOW's repositories are
 * written from a pool thread, and the view model's properties are changed only on the main thread.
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
    /// <summary>
    /// Contacts screen. Cached contacts are shown first, then a background sync refreshes them.
    /// </summary>
    public class ContatoViewModel : ViewModelBase<ContatoDTO>
    {
        List<ContatoUnidadeViewModel> _contatoUnidade;
        ContatoUnidadeViewModel _selectedItem;
        private bool _showLoading;

        public ContatoViewModel()
        {
            // Runs synchronously in the constructor, so the cached list is bound before any
            // network call and stays on screen if the sync fails.
            GetAllDB();
            ShowLoading = true;
            // Task.Run keeps the request off the constructing thread, and the constructor returns
            // with ShowLoading already true.
            Task.Run(async () =>
            {
                await LoadData().ConfigureAwait(false);
            });

            PullRefreshCommand = new Command((async () =>
            {
                // The flag is raised through the main thread, as the sync's own updates are.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ShowLoading = true;
                });
                await LoadData().ConfigureAwait(false);
            }));
        }

        async Task LoadData()
        {
            // With no "Contato" sync log the first sync asks for every contact.
            DateTime lastUpdateDt = new DateTime(2015, 01, 01);
            ServiceLogsDTO LastUpdate = App.UOW.ServiceRep.GetByServiceName("Contato");
            if (LastUpdate != null)
            {
                // Stored already in Brasilia time, as dtNovaUltimaSync below.
                lastUpdateDt = LastUpdate.LastUpdate;
            }
            // Taken before the request, so anything changed on the server while the request runs
            // is asked for again on the next sync.
            DateTime dtNovaUltimaSync = DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow);
            // On the first run the query is ultimaSincronizacao=2015-01-01 00:00:00.
            await Service.CallService<ContatoDTO, ContatoDTO>($"api/contato/obter-contato?ultimaSincronizacao={lastUpdateDt:yyyy-MM-dd HH:mm:ss}", Model, RequestType.GET).ContinueWith((t) =>
            {
                // The continuation runs off the main thread; Result is read only after this check,
                // since on a failed task it would throw.
                if (t.IsFaulted == false && t.IsCanceled == false)
                {
                    // Removed contacts are deleted before the received ones are inserted.
                    App.UOW.ContatoRep.Remove(t.Result.ContatosRemovidos);
                    App.UOW.ContatoRep.Insert(t.Result.Contatos);
                    Model.Contatos = App.UOW.ContatoRep.GetAllItems();

                    // Updating the row that was found keeps one log row per service name.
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
                            ServiceName = "Contato"
                        });
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SetValuesOnViewModel();
                        ShowLoading = false;
                    });
                }
                else
                {
                    // A cancelled task has no Exception, so the alert then shows no message.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ShowLoading = false;
                        UserDialogs.Instance.Alert(t.Exception?.InnerException?.Message, "", "OK");
                    });
                }
            });
        }

        void SetValuesOnViewModel()
        {
            // Contacts are shown in ascending OrdemExibicao.
            ContatoUnidade = Model.Contatos.Select(c => new ContatoUnidadeViewModel(c)).OrderBy(c => c.OrdemExibicao).ToList();
        }

        void GetAllDB()
        {
            Model.Contatos = App.UOW.ContatoRep.GetAllItems();
            SetValuesOnViewModel();
        }

        /// <summary>
        /// Comando para atualizar e mostrar carregando
        /// </summary>
        public ICommand PullRefreshCommand { get; set; }

        public List<ContatoUnidadeViewModel> ContatoUnidade
        {
            get { return _contatoUnidade; }
            set
            {
                // A rebuilt list is always a new instance, so each sync notifies the binding.
                if (_contatoUnidade != value)
                {
                    _contatoUnidade = value;
                    NotifyPropertyChange(nameof(ContatoUnidade));
                }
            }
        }

        public ContatoUnidadeViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // A null, as sent when the list's selection is cleared, is ignored; choosing the
                // same contact again still navigates.
                if (value != null)
                {
                    _selectedItem = value;
                    NotifyPropertyChange(nameof(SelectedItem));
                    NavigationService.NavigateTo(typeof(DetailContato), value);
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
