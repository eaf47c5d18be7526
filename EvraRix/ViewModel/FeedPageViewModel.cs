/*
 * Drives a feed screen that shows publications grouped under units, first from the local
 * repositories and then after a sync with the remote API, and lets the user narrow them by type or
 * by free text. The constructor subscribes to the app's new-notification event and starts LoadData
 * in the background. LoadData fills Model from the local store through GetAllDB and then awaits
 * GetAll. Both end in SetValuesOnViewModel, which rebuilds the bound lists. PublicacaoUnidadeVM
 * holds every publication newest first and FilteredPublicacoes is what the view shows.
 * _lastFiltered remembers the last type filter, so clearing the search text restores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using EvraRix.Models;
using EvraRix.Services;
using Xamarin.Forms;

namespace EvraRix.ViewModel
{
    public class FeedPageViewModel : ViewModelBase<FeedDTO>
    {
        #region atributtes

        private string _homeTitle;
        private bool _showIndicator;
        private bool _showFilter;
        private bool _showFinder;
        private string _filterText;
        private List<FeedUnidadeViewModel> _feedUnidadeVM;
        private List<PublicacaoUnidadeViewModel> _filteredPublicacoes;
        /// <summary>
        /// The list FilterItens falls back to when the search text is empty; FilterCommand sets it,
        /// and SetValuesOnViewModel resets it to all publications.
        /// </summary>
        private List<PublicacaoUnidadeViewModel> _lastFiltered = new List<PublicacaoUnidadeViewModel>();
        private bool _filterIsVisible;
        private bool _notificationIsVisible;
        private PublicacaoUnidadeViewModel _selectedItem;
        private List<PublicacaoUnidadeViewModel> _publicacaoUnidadeVM;
        private List<PublicacaoUnidadeViewModel> _publicacoesExcluidas;
        private string _bellIcon = "bell.png";
        #endregion

        /// <summary>
        /// Treats the user as logged in whenever App.LoginStatico is set.
        /// </summary>
        public FeedPageViewModel() : this(App.LoginStatico != null) { }

        /// <summary>
        /// Chains to the main constructor, which has already started the background load, then
        /// builds the lists from the model synchronously; the model must have Unidades, each unit's
        /// Publicacoes and PublicacoesRemovidas set, as SetValuesOnViewModel enumerates all of
        /// them.
        /// </summary>
        public FeedPageViewModel(FeedDTO model, bool userOn = false) : this(userOn, model)
        {
            Model = model;
            SetValuesOnViewModel(Model);
        }

        public FeedPageViewModel(bool userOn, FeedDTO model = null)
        {
            // A given model is in place before the load below starts, so the load reads and fills it.
            Model = model ?? Model;
            UserOn = userOn;
            HomeTitle = "SolriZo";
            // The filter and notification buttons are shown only while someone is logged in.
            FilterIsVisible = NotificationIsVisible = App.LoginStatico != null;

            App.onNewNotification += App_onNewNotification;

            // The continuation runs whether the load succeeded, faulted or was canceled, so the
            // indicator is always cleared, on the main thread.
            Task.Run(async () => await LoadData().ContinueWith((t) => Device.BeginInvokeOnMainThread(() => ShowIndicator = false)));

            // 1 shows every publication, 2 only "CIRCULAR", 3 only "NOTICIA"; any other value
            // leaves FilteredPublicacoes as it is but still records it as _lastFiltered.
            FilterCommand = new Command<int>((p) =>
            {
                if (p == 1)
                    FilteredPublicacoes = PublicacaoUnidadeVM;
                else if (p == 2)
                    FilteredPublicacoes = PublicacaoUnidadeVM.Where(n => n.Tipo == "CIRCULAR").ToList();
                else if (p == 3)
                    FilteredPublicacoes = PublicacaoUnidadeVM.Where(n => n.Tipo == "NOTICIA").ToList();

                // Remembered so that emptying the search text brings back this type filter rather
                // than the full list.
                _lastFiltered = FilteredPublicacoes;
            });

            FilterClick = new Command(() => ShowFilter = !ShowFilter);

            NotificationsClick = new Command(async () => await NavigationService.NavigateTo<ViewModelBase>(typeof(ListNotifications)));

            // The parameter is expected to be the SearchBar; focus follows the new ShowFinder
            // value, moving into the bar when it appears and out when it hides.
            FinderClick = new Command<object>((obj) =>
            {
                ShowFinder = !ShowFinder;
                var searchBar = obj as SearchBar;
                if (ShowFinder)
                    searchBar.Focus();
                else
                    searchBar.Unfocus();
            });

            //pull to refresh
            PullRefreshCommand = new Command(async () =>
                await LoadData().ContinueWith((t) => Device.BeginInvokeOnMainThread(() => ShowIndicator = false)));
        }

        #region Methods

        /// <summary>
        /// Shows the indicator but never clears it; the callers' continuations do that.
        /// </summary>
        private async Task LoadData()
        {
            ShowIndicator = true;

            // Local data is shown first, so cached publications appear while the network request
            // is still pending.
            GetAllDB();
            await GetAll().ConfigureAwait(false);
        }

        /// <summary>
        /// Counts unread notifications in the local repository to pick the bell image: 1 to 5 each
        /// have their own image, more than 5 share one, none gives the plain bell. For example, 3
        /// unread gives notification_3.png. Nothing changes while no user is logged in.
        /// </summary>
        void App_onNewNotification(object sender, EventArgs e)
        {
            if (App.LoginStatico != null)
            {
                var naoLidas = App.UOW.NotiRep.GetAllItems().Where(n => n.Read == false);

                if (naoLidas != null && naoLidas.Any())
                {
                    if (naoLidas.Count() == 1)
                        BellIcon = "notification_1.png";
                    else if (naoLidas.Count() == 2)
                        BellIcon = "notification_2.png";
                    else if (naoLidas.Count() == 3)
                        BellIcon = "notification_3.png";
                    else if (naoLidas.Count() == 4)
                        BellIcon = "notification_4.png";
                    else if (naoLidas.Count() == 5)
                        BellIcon = "notification_5.png";
                    else if (naoLidas.Count() > 5)
                        BellIcon = "notification_x.png";
                }
                else
                {
                     BellIcon = "bell.png";
                }
            }
        }



        /// <summary>
        /// Null or empty text restores a copy of _lastFiltered. Any other text is matched
        /// case-insensitively, through ToUpper, against Texto, Titulo and Resumo of all
        /// publications, ignoring the type filter; a null field counts as no match. For example,
        /// "rua" matches a Titulo of "Rua Nova".
        /// </summary>
        private void FilterItens(string text)
        {

            if (string.IsNullOrEmpty(text))
                FilteredPublicacoes = _lastFiltered.ToList();
            else
                FilteredPublicacoes = PublicacaoUnidadeVM.Where(p => (p.Texto?.ToUpper().Contains(text.ToUpper()) ?? false)
                                                                  || (p.Titulo?.ToUpper().Contains(text.ToUpper()) ?? false)
                                                                  || (p.Resumo?.ToUpper().Contains(text.ToUpper()) ?? false)).ToList();
        }

        /// <summary>
        /// Replaced on every FilterText change; cancelling the old source drops the search still
        /// waiting on it.
        /// </summary>
        private CancellationTokenSource throttleCts = new CancellationTokenSource();

        #region Properties
        public string HomeTitle
        {
            get { return _homeTitle; }
            set { _homeTitle = value; NotifyPropertyChange(nameof(HomeTitle)); }
        }
        public bool ShowIndicator
        {
            get { return _showIndicator; }
            set { _showIndicator = value; NotifyPropertyChange(nameof(ShowIndicator)); }
        }

        public bool ShowFilter
        {
            get { return _showFilter; }
            set { _showFilter = value; NotifyPropertyChange(nameof(ShowFilter)); }
        }
        public bool ShowFinder
        {
            get { return _showFinder; }
            set { _showFinder = value; NotifyPropertyChange(nameof(ShowFinder)); }
        }
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                if (_filterText != value)
                {
                    _filterText = value;
                    NotifyPropertyChange(nameof(FilterText));
                    // Each distinct value cancels the pending delay and starts a new 1000 ms one,
                    // so typing "a", "ab", "abc" within a second runs only FilterItens("abc").
                    var delay = TimeSpan.FromMilliseconds(1000);
                    var previousCts = Interlocked.Exchange(ref throttleCts, new CancellationTokenSource());
                    previousCts.Cancel();
                    // The token is read after the exchange, so it belongs to the new source; only
                    // a delay that completes runs FilterItens, on the synchronization context
                    // captured when the value was set.
                    Task.Delay(delay, throttleCts.Token)
                    .ContinueWith((t) => FilterItens(value), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }
        public bool FilterIsVisible
        {
            get { return _filterIsVisible; }
            set { _filterIsVisible = value; NotifyPropertyChange(nameof(FilterIsVisible)); }
        }

        public bool NotificationIsVisible
        {
            get { return _notificationIsVisible; }
            set { _notificationIsVisible = value; NotifyPropertyChange(nameof(NotificationIsVisible)); }
        }

        public string BellIcon
        {
            get { return _bellIcon; }
            set { _bellIcon = value; NotifyPropertyChange(nameof(BellIcon)); }
        }
        #endregion

        #region Commands
        public ICommand PullRefreshCommand { get; set; }
        public ICommand FinderClick { get; set; }
        public ICommand FilterClick { get; set; }
        public ICommand NotificationsClick { get; set; }
        public ICommand FilterCommand { get; set; }
        /// <summary>
        /// Built from the hex string App.GetColor returns and raises no change notification, so it
        /// is read again only when the view asks for it.
        /// </summary>
        public Color BackSearchColor { get { return Color.FromHex(App.GetColor()); } }
        #endregion

        #region Model

        public List<FeedUnidadeViewModel> FeedUnidadeVM
        {
            get { return _feedUnidadeVM; }
            set
            {
                if (_feedUnidadeVM != value)
                {
                    _feedUnidadeVM = value;
                    NotifyPropertyChange(nameof(FeedUnidadeVM));
                }
            }
        }

        /// <summary>
        /// Raises a change even when the same list is assigned again, so FilterCommand with 1 still
        /// refreshes the view.
        /// </summary>
        public List<PublicacaoUnidadeViewModel> FilteredPublicacoes
        {
            get { return _filteredPublicacoes; }
            set
            {
                _filteredPublicacoes = value;
                NotifyPropertyChange(nameof(FilteredPublicacoes));
            }
        }

        /// <summary>
        /// A null assignment is ignored, so the getter keeps the last item chosen. A non-null item
        /// is marked read and passed to the detail page.
        /// </summary>
        public PublicacaoUnidadeViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                if (value != null)
                {
                    _selectedItem = value;
                    value.Read = true;
                    NavigationService.NavigateTo<PublicacaoUnidadeViewModel>(typeof(NoticiaDetail), value);
                }
            }
        }

        public List<PublicacaoUnidadeViewModel> PublicacaoUnidadeVM
        {
            get
            {
                return _publicacaoUnidadeVM;
            }
            // A new list also becomes FilteredPublicacoes, which drops any active type or text
            // filter; assigning the same reference does nothing.
            set
            {
                if (_publicacaoUnidadeVM != value)
                {
                    _publicacaoUnidadeVM = value;
                    NotifyPropertyChange(nameof(PublicacaoUnidadeVM));
                    FilteredPublicacoes = value;
                }
            }
        }

        public List<PublicacaoUnidadeViewModel> PublicacoesExcluidas
        {
            get
            {
                return _publicacoesExcluidas;
            }
            set
            {
                if (_publicacoesExcluidas != value)
                {
                    _publicacoesExcluidas = value;
                    NotifyPropertyChange(nameof(PublicacoesExcluidas));
                }
            }
        }

        #endregion

        #endregion
        #region Services

        #region GetAll
        /// <summary>
        /// Reads the last "Feed" sync time from ServiceRep and requests content changed since then.
        /// It stores the returned units and publications and deletes the removed ones. It then
        /// reloads Model from the local store, records the new sync time and rebuilds the lists.
        /// </summary>
        public async Task GetAll()
        {
            // Used when no sync has been recorded yet, so the first request starts from a fixed
            // early point.
            var dtUltimaSync = new DateTime(2015, 1, 1);// Ultima API Sincronizada.
            //Pegando ultima data de sincronização com a API
            var lastUpdate = App.UOW.ServiceRep.GetByServiceName("Feed");
            if (lastUpdate != null)
            {
                // Stored already in Brasília time, as dtNovaUltimaSync below.
                dtUltimaSync = lastUpdate.LastUpdate;
            }
            // Taken before the request is sent, so the next sync starts from the moment this one
            // began.
            var dtNovaUltimaSync = DataUtil.ConvertToBrasiliaFromUtc(DateTime.UtcNow);

            await Service.CallService<FeedDTO, FeedDTO>(string.Format("api/conteudo/obter-conteudo?ultimaSincronizacao={0:yyyy-MM-dd HH:mm:ss}", dtUltimaSync),
                Model, RequestType.GET)
                .ContinueWith((t) =>
                {
                    // A failed or canceled call leaves the local store and the sync time
                    // unchanged; the thrown exception faults the task GetAll returns.
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        throw new Exception("Ocorreu um erro na recuperação do feed");
                    }
                    else
                    {
                        // Removal runs after the units are inserted and before their publications
                        // are, so a publication both removed and returned in this response ends up
                        // stored.
                        App.UOW.FeedRep.Insert(t.Result.Unidades);
                        App.UOW.PubRep.Remove(t.Result.PublicacoesRemovidas);

                        foreach (var item in t.Result.Unidades)
                        {
                            App.UOW.PubRep.Insert(item.Publicacoes);
                        }

                        //Melhor Solução, uma vez que o retorno da Api não volta todos os sub, este método grava todos os registros que estão na XamarinDB (Não perderá unidades que não foram baixados da API)

                        Model.Unidades = App.UOW.FeedRep.GetAllItems();
                        // Publications are stored apart from units, so each unit gets its list
                        // back by its Id.
                        foreach (var item in Model.Unidades)
                        {
                            item.Publicacoes = App.UOW.PubRep.GetByIdRel(item.Id);
                        }

                        //Update na data de sincronização
                        if (lastUpdate != null)
                        {
                            // The sync time only moves forward on this success path.
                            lastUpdate.LastUpdate = dtNovaUltimaSync;
                            App.UOW.ServiceRep.Update(lastUpdate);
                        }
                        else
                        {
                            // The first successful sync creates the log row that later syncs
                            // update.
                            App.UOW.ServiceRep.Insert(new ServiceLogsDTO
                            {
                                LastUpdate = dtNovaUltimaSync,
                                ServiceName = "Feed",
                                Id = Guid.NewGuid()
                            });
                        }
                        // The bound lists are replaced on the UI thread, as this continuation runs
                        // on a background thread.
                        Device.BeginInvokeOnMainThread(() => SetValuesOnViewModel(Model));
                    }
                });
        }

        /// <summary>
        /// Synchronous, so when LoadData runs inside Task.Run these bound lists are set from a
        /// background thread. Rebuilds Model.Unidades with their publications from the local
        /// repositories only.
        /// </summary>
        public void GetAllDB()
        {
            var unidades = App.UOW.FeedRep.GetAllItems();
            foreach (var item in unidades)
            {
                item.Publicacoes = App.UOW.PubRep.GetByIdRel(item.Id);
            }

            Model.Unidades = unidades;
            SetValuesOnViewModel(Model);
        }

        #endregion

        /// <summary>
        /// Makes one FeedUnidadeViewModel per unit. It then flattens every publication, tagging
        /// each with its unit's Cor, here without the "#" that FeedUnidadeViewModel adds. The
        /// result is sorted newest first by DataPublicacao: unit A with publications dated 3 and 1
        /// and unit B with one dated 2 give A3, B2, A1.
        /// </summary>
        private void SetValuesOnViewModel(FeedDTO model)
        {
            FeedUnidadeVM = model.Unidades.Select(u => new FeedUnidadeViewModel(u, UserOn)).ToList();
            var publicacoes = new List<PublicacaoUnidadeViewModel>();

            foreach (var unid in model.Unidades)
            {
                foreach (var pub in unid.Publicacoes)
                {
                    publicacoes.Add(new PublicacaoUnidadeViewModel(pub, unid.Cor, UserOn));
                }
            }
            PublicacaoUnidadeVM = publicacoes.OrderByDescending(p => p.DataPublicacao).ToList();
            // Reset to a copy of everything, so a type filter chosen before this reload is
            // forgotten.
            _lastFiltered = PublicacaoUnidadeVM.ToList();

            // Each removed id becomes a view model that carries only its Id.
            PublicacoesExcluidas = model.PublicacoesRemovidas.Select(pr => new PublicacaoUnidadeViewModel
            {
                Id = pr
            }).ToList();
        }

        #endregion
    }
}
