/*
 * Holds app-wide static state (screen size, the signed-in user's view model, the database
 * UnitOfWork and a notification flag) and picks the first page at startup. The constructor that
 * takes a database path opens the UnitOfWork and loads the stored user. If a usable user is found
 * it fills LoginStatico and shows FeedMainPage; otherwise it wipes the local tables and shows
 * LoginView. GetColor and GetIconMenu turn LoginStatico.Theme into a bar colour and a logo file.
 * NavigateTo opens a record's detail page, reading the local database first and calling the API
 * only when the record is missing; it expects MainPage to be a FeedMainPage whose Detail is a
 * NavigationPage.
 */
using System;
using EvraRix.Models;
using Xamarin.Forms;
using EvraRix.ViewModel;
using EvraRix.Views.MainPage;
using EvraRix.Views.DetailPages;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

namespace EvraRix
{
    public class App : Application
    {
        /// <summary>
        /// Both stay at zero until some code assigns them; nothing in this class sets them.
        /// </summary>
        public static double ScreenWidth = 0.0;
        public static double ScreenHeight = 0.0;



        /// <summary>
        /// Starting with an empty delegate means the setter's Invoke never meets a null event, even
        /// when no handler is subscribed.
        /// </summary>
        public static event EventHandler onNewNotification = delegate { };
        static bool _newNotification = false;

        /// <summary>
        /// Every assignment raises onNewNotification, even when the value does not change.
        /// </summary>
        public static bool newNotification
        {
            get
            {
                return _newNotification;
            }
            set
            {
                _newNotification = value;
                // The new value is boxed and passed as the sender, so handlers read the flag from
                // sender, not from the empty EventArgs.
                onNewNotification.Invoke(value, EventArgs.Empty);
            }
        }
        /// <summary>
        /// The theme is compared after ToLower, so "Azul" and "azul" both give "#3271ab". A theme
        /// outside the four listed, or no loaded user, gives "#999a9a".
        /// </summary>
        public static string GetColor()
        {
            if (LoginStatico == null)
            {
                return "#999a9a";
            }
            return LoginStatico.Theme.ToLower() switch
            {
                "azul" => "#3271ab",
                "amarelo" => "#f7a945",
                "vermelho" => "#e64438",
                "laranja" => "#ee7c31",
                _ => "#999a9a",
            };
        }

        /// <summary>
        /// Only the database-path constructor assigns this. After the parameterless constructor it
        /// stays null, so RemoveAllEntities and all repository access depend on the other
        /// constructor having run.
        /// </summary>
        public static UnitOfWork UOW { get; set; }
        /// <summary>
        /// Null means no user is loaded; GetColor and GetIconMenu then return their fallback
        /// values.
        /// </summary>
        public static LoginViewModel LoginStatico { get; set; }

        /// <summary>
        /// Uses the same theme keys as GetColor, so the logo and the bar colour stay matched; for
        /// example, "LARANJA" gives "logo_orange.png".
        /// </summary>
        public static string GetIconMenu()
        {
            if (LoginStatico == null)
            {
                return "logo_cinza.png";
            }
            return LoginStatico.Theme.ToLower() switch
            {
                "azul" => "logo_blue.png",
                "amarelo" => "logo_yellow.png",
                "vermelho" => "logo_red.png",
                "laranja" => "logo_orange.png",
                _ => "logo_cinza.png",
            };
        }
        /// <summary>
        /// Tipo is matched case-insensitively, and a type not listed here does nothing. The whole
        /// body is queued on the main thread because it pushes pages and shows dialogs.
        /// </summary>
        public static void NavigateTo(string Tipo, Guid idRegistro)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                switch (Tipo.ToLower())
                {
                    // Both publication types use the same view model and detail page.
                    case "noticia":
                    case "circular":
                        var reg = new PublicacaoUnidadeViewModel();
                        reg.GetFromDB(idRegistro);
                        // A null Model after GetFromDB means the record is not stored locally, so
                        // it has to be fetched.
                        if (reg.Model != null)
                        {
                            var pagepush = new NoticiaDetail()
                            {
                                BindingContext = reg
                            };

                            await (((Current.MainPage as FeedMainPage).Detail) as NavigationPage).Navigation.PushAsync(pagepush);

                        }
                        else
                        {
                            // The message includes the type as passed, for example "Carregando
                            // noticia ...".
                            UserDialogs.Instance.ShowLoading(string.Format("Carregando {0} ...", Tipo));
                            // ContinueWith can run off the UI thread, so page pushes and dialog
                            // calls are sent back to the main thread. Both branches hide the
                            // loading dialog, so it is not left on screen after a fault or a
                            // cancel.
                            await reg.GetRegisterFromAPI(idRegistro).ContinueWith((t) =>
                            {
                                if (!t.IsFaulted && !t.IsCanceled)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        UserDialogs.Instance.HideLoading();
                                        var pagepush = new NoticiaDetail()
                                        {
                                            BindingContext = reg
                                        };
                                        (((Current.MainPage as FeedMainPage).Detail) as NavigationPage).Navigation.PushAsync(pagepush);
                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        UserDialogs.Instance.HideLoading();
                                    });
                                }
                            });
                        }
                        break;
                    case "evento":
                        // Unlike the publication path, GetFromDB here returns the record or null,
                        // and that returned object becomes the page's binding context.
                        var evReg = new EventoViewModel().GetFromDB(idRegistro);
                        if (evReg != null)
                        {
                            var pagepush = new DetalheEvento()
                            {
                                BindingContext = evReg
                            };
                            await (((Current.MainPage as FeedMainPage).Detail) as NavigationPage).Navigation.PushAsync(pagepush);
                        }
                        else
                        {
                            UserDialogs.Instance.ShowLoading("Carregando evento ...");
                            // When the event is not found locally, a fresh EventoViewModel is
                            // filled by GetEvent and the view model itself is bound, not a
                            // returned record.
                            var evento = new EventoViewModel();
                            await evento.GetEvent(idRegistro).ContinueWith((t) =>
                            {
                                if (!t.IsFaulted && !t.IsCanceled)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        UserDialogs.Instance.HideLoading();
                                        var pagepush = new DetalheEvento()
                                        {
                                            BindingContext = evento
                                        };
                                        (((Current.MainPage as FeedMainPage).Detail) as NavigationPage).Navigation.PushAsync(pagepush);
                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        UserDialogs.Instance.HideLoading();
                                    });
                                }
                            });
                        }
                        break;
                    // This case ignores idRegistro. It replaces Detail with a new NavigationPage
                    // rooted at HomePage and styled with the theme colour, which drops the
                    // previous navigation stack.
                    case "mensagem":
                        (Current.MainPage as FeedMainPage).Detail = new NavigationPage(new HomePage())
                        {
                            BarBackgroundColor = Color.FromHex(GetColor()),
                            BarTextColor = Color.White,
                            IconImageSource = "menu.png"
                        };
                        break;
                }

            });

        }

        /// <summary>
        /// Shows only the login page; no UnitOfWork is created, no service is registered and App
        /// Center is not started.
        /// </summary>
        public App()
        {
            MainPage = new LoginView();

        }
        public App(string dbPath, string RegisterID = "")
        {

            // Maps the navigation interface to its view implementation, so DependencyService
            // lookups for INavigationService resolve.
            DependencyService.Register<EvraRix.ViewModel.Service.INavigationService, EvraRix.Views.Service.NavigationService>();

            // Starts App Center analytics and crash reporting, with one secret for each platform
            // in a single string.
            AppCenter.Start("ios={ios-app-secret};" +
            "android={android-app-secret}",
            typeof(Analytics), typeof(Crashes));

            

            UOW = new UnitOfWork(dbPath);
            var login = UOW.UserRep.GetUser();
            // A stored user counts as signed in only when DataLogin is non-zero. A missing user or
            // a zero DataLogin sends the app to login with the local data cleared.
            if (login != null && login.DataLogin != 0)
            {
                // Copies the stored credentials, tokens, device data and theme into the shared
                // view model used by the rest of the app.
                LoginStatico = new LoginViewModel()
                {
                    Model = login,
                    AccessToken = login.AcessToken,
                    ClientId = login.ClientID,
                    ClientSecret = login.ClientSecret,
                    DeviceCode = login.DeviceCode,
                    Login = login.UserName,
                    RefreshToken = login.RefreshToken,
                    DeviceToken = login.DeviceToken,
                    Senha = login.Password,
                    Id = login.Id,
                    DeviceName = login.DeviceName,
                    DeviceType = login.DeviceType,
                    Theme = login.Theme,
                    TokenExpiresIn = login.TokenExpiresIn
                };
                MainPage = new FeedMainPage();
            }
            else
            {
                // Clears data left from an earlier session before showing the login page.
                RemoveAllEntities();
                MainPage = new LoginView();
            }
        }
        /// <summary>
        /// Empties each listed repository and resets settings to their defaults instead of deleting
        /// them; UOW must already exist.
        /// </summary>
        public static void RemoveAllEntities()
        {
            UOW.UserRep.RemoveAll();
            UOW.CalendRep.RemoveAll();
            UOW.CardapioRep.RemoveAll();
            UOW.ContatoRep.RemoveAll();
            UOW.EventoCatRep.RemoveAll();
            UOW.EventoRep.RemoveAll();
            UOW.FeedRep.RemoveAll();
            UOW.MenuRep.RemoveAll();
            UOW.MenuUnidadeRep.RemoveAll();
            UOW.NotiRep.RemoveAll();
            UOW.PubRep.RemoveAll();
            UOW.ServiceRep.RemoveAll();
            UOW.SettingsRep.SetDefaultValues();
        }



        /// <summary>
        /// The lifecycle hooks are empty, so starting, sleeping and resuming trigger no refresh or
        /// save here.
        /// </summary>
        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {

        }
    }
}
