/*
 * Keeps a calendar of event categories in step with a remote service while showing locally cached
 * data first. The constructor fills the lists from the local database, then starts a background
 * sync through GetAll; PullRefreshCommand runs the same sync again. GetAll asks the service only
 * for changes since the time stored in the "Calendario" service log, writes categories, removals
 * and events into the local repositories, reloads everything from those repositories, and rebuilds
 * the bound lists on the main thread. ShowLoading is raised before each sync and cleared on
 * success or failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using EvraRix.Models;
using EvraRix.Services;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    public class CalendarioViewModel : ViewModelBase<CalendarioModel>
    {
        /// <summary>
        /// Bound list of categories, each already filtered and ordered by EventoCategoriaViewModel.
        /// </summary>
        List<EventoCategoriaViewModel> _Categorias;
        EventoCategoriaViewModel _selectedItem;
        /// <summary>
        /// Holds only the Ids of removed events, as returned by the last sync.
        /// </summary>
        List<EventoViewModel> _EventosExcluidos;
        private bool _showLoading;

        public CalendarioViewModel()
        {
            // The cached data is loaded first and synchronously, so the page has content before
            // the network call ends.
            GetAllDB();
            ShowLoading = true;
            // The sync runs off the UI thread; GetAll marshals its property changes back to the
            // main thread itself.
            Task.Run(async () =>
            {
                await GetAll().ConfigureAwait(false);
            });
            PullRefreshCommand = new Command((async () =>
            {
                // The command may run on a background thread after a previous await, so the
                // indicator is set on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ShowLoading = true;
                });
                await GetAll().ConfigureAwait(false);
            }));
        }

        /// <summary>
        /// Comando para atualizar e mostrar carregando
        /// </summary>
        public ICommand PullRefreshCommand { get; set; }

        public List<EventoCategoriaViewModel> Categorias
        {
            get { return _Categorias; }
            set
            {
                if (_Categorias != value)
                {
                    _Categorias = value;
                    NotifyPropertyChange(nameof(Categorias));
                }
            }
        }

        public EventoCategoriaViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Null is ignored, so clearing the selection never navigates; choosing the same
                // item again navigates again, since there is no equality check.
                if (value != null)
                {
                    _selectedItem = value;
                    NotifyPropertyChange(nameof(SelectedItem));

                    NavigationService.NavigateTo(typeof(ListDatas), value);
                }

            }
        }
        
        public List<EventoViewModel> EventosExcluidos
        {
            get { return _EventosExcluidos; }
            set
            {
                if (_EventosExcluidos != value)
                {
                    _EventosExcluidos = value;
                    NotifyPropertyChange(nameof(EventosExcluidos));
                }
            }
        }

        public bool ShowLoading
        {
            get { return _showLoading; }
            // Raises the change on every set, even when the value is the same.
            set { _showLoading = value; NotifyPropertyChange(nameof(ShowLoading)); }
        }

        void SetValues(CalendarioModel cm)
        {
            // Categories are shown in ascending OrdemExibicao order; events inside each are
            // filtered and sorted by the category view model.
            Categorias = cm.Categorias.Select(c => new EventoCategoriaViewModel(c)).OrderBy(c => c.OrdemExibicao).ToList();
            EventosExcluidos = cm.EventosRemovidos.Select(ev => new EventoViewModel() { Id = ev }).ToList();
        }

        public async Task GetAll()
        {
            // With no log entry the first sync asks for everything changed since this fixed start,
            // so a fresh install gets the full calendar.
            DateTime lastUpdateDt = new DateTime(2015, 01, 01);
            ServiceLogsDTO LastUpdate = App.UOW.ServiceRep.GetByServiceName("Calendario");
            if (LastUpdate != null)
            {
                // Stored already in Brasilia time, as dtNovaUltimaSync below.
                lastUpdateDt = LastUpdate.LastUpdate;
            }

            // Taken before the request is sent, so the next sync asks for changes from before this
            // request and not from after it.
            DateTime dtNovaUltimaSync = DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow);
            // The query value is formatted as year-month-day and 24-hour time, for example
            // 2015-01-01 00:00:00 on the first run.
            await Service.CallService<CalendarioModel, CalendarioModel>($"api/calendario/obter-calendario?ultimaSincronizacao={lastUpdateDt:yyyy-MM-dd HH:mm:ss}", Model, RequestType.GET).ContinueWith((t) =>
            {
                if (!t.IsFaulted && !t.IsCanceled)
                {
                    // Removals are applied after categories are stored and before new events are
                    // inserted.
                    App.UOW.EventoCatRep.Insert(t.Result.Categorias);
                    App.UOW.EventoRep.Remove(t.Result.EventosRemovidos);
                    foreach (var cat in t.Result.Categorias)
                    {
                        cat.Eventos.ForEach(x =>
                        {
                            // Times are turned from Brasilia time into UTC before storage; the
                            // display code later calls ToLocalTime and converts back to Brasilia
                            // for the device calendar.
                            x.DataHoraInicio = DataUtil.ConvertToUtcFromBrasilia(x.DataHoraInicio);
                            x.DataHoraTermino = DataUtil.ConvertToUtcFromBrasilia(x.DataHoraTermino);
                        });
                        App.UOW.EventoRep.Insert(cat.Eventos);
                    }
                    // The lists are rebuilt from the repositories and not from the response,
                    // because the response holds only the changes since the last sync.
                    Model.Categorias = App.UOW.EventoCatRep.GetAllItems();
                    foreach (var cat in Model.Categorias)
                    {
                        cat.Eventos = App.UOW.EventoRep.GetByIdRel(cat.Id);
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Categorias = Model.Categorias.Select(c => new EventoCategoriaViewModel(c)).OrderBy(c => c.OrdemExibicao).ToList();
                        ShowLoading = false;
                    });

                    Device.BeginInvokeOnMainThread(() => EventosExcluidos = t.Result.EventosRemovidos.Select(ev => new EventoViewModel() { Id = ev }).ToList());

                    // The log is written only on success, so a failed sync retries later from the
                    // same start time.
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
                            ServiceName = "Calendario"
                        });
                    }
                }
                else
                {
                    // A failed sync keeps the cached list, stops the loading indicator and says why.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ShowLoading = false;
                        // When the task was cancelled there is no exception, and the alert gets a
                        // null message.
                        UserDialogs.Instance.Alert(t.Exception?.InnerException?.Message, "", "OK");
                    });
                }
            });
        }

        /// <summary>
        /// Reads categories and their events only from the local repositories and passes them
        /// through SetValues, which also builds the removed-event list.
        /// </summary>
        public void GetAllDB()
        {
            ShowLoading = true;

            CalendarioModel calendarioModel = new CalendarioModel()
            {
                Categorias = App.UOW.EventoCatRep.GetAllItems()
            };

            foreach (var item in calendarioModel.Categorias)
            {
                item.Eventos = App.UOW.EventoRep.GetByIdRel(item.Id);
            }

            SetValues(calendarioModel);
            ShowLoading = false;
        }
    }
}
