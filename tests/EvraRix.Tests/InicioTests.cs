/*
 * Covers startup and login. A stored user with DataLogin 0 is wiped. The login form rejects empty
 * and wrong input, and a good login stores the user and the theme. A visitor gets a reduced feed,
 * the menu reaches every page, and an expired token is renewed on restart. Each test builds its
 * own database or logs in through Ambiente, then reads results from the pages and from App.UOW.
 */
using System;
using System.Linq;
using EvraRix.Models;
using EvraRix.ViewModel;
using EvraRix.Views.DetailPages;
using EvraRix.Views.MainPage;
using Xamarin.Forms;
using Xunit;

namespace EvraRix.Tests
{
    [Collection("app")]
    public class InicioTests : TesteDoApp
    {
        public InicioTests(Ambiente ambiente) : base(ambiente)
        {
        }

        [Fact]
        public void InicioSemUsuarioMostraLoginEApagaDadosLocais()
        {
            var banco = Ambiente.NovoBanco();
            var uow = new UnitOfWork(banco);
            // Seeds a feed row and a user whose DataLogin is 0 before the app opens on this
            // database.
            uow.FeedRep.Insert(new FeedUnidade { Id = Guid.NewGuid(), Titulo = "antiga" });
            uow.UserRep.Insert(new Models.Models.UserDTO { Id = Guid.NewGuid(), UserName = "ana.souza", DataLogin = 0 });

            var app = ambiente.Abrir(banco);

            Assert.IsType<LoginView>(app.MainPage);
            // Startup with that user shows LoginView and clears both tables, which uow reads from
            // the same file.
            Assert.Empty(uow.FeedRep.GetAllItems());
            Assert.Null(uow.UserRep.GetUser());
        }

        [Fact]
        public void EntrarPelaTelaDeLogin()
        {
            var banco = Ambiente.NovoBanco();
            var login = (LoginView)ambiente.Abrir(banco).MainPage;
            var txtLogin = login.FindByName<Entry>("txtLogin");
            var txtSenha = login.FindByName<Entry>("txtSenha");
            var entrar = login.FindByName<Button>("btnEntrar");
            // Drains earlier output so that the next read holds only this page's alerts.
            Ambiente.Saida();

            // An empty field: an alert, and nothing stored.
            Ambiente.Na(() => txtLogin.Text = "ana.souza");
            Ambiente.Clicar(entrar);
            Assert.Contains("[alerta]  Informe o login e a senha", Ambiente.Saida());

            // A wrong password: the service's error, still on LoginView.
            Ambiente.Na(() => txtSenha.Text = "errada");
            Ambiente.Clicar(entrar);
            // The service's error alert is awaited instead of asserted at once.
            Ambiente.Esperar(() => Ambiente.Saida().Contains("[alerta]  Ocorreu um erro ao acessar o serviço da web"), "o erro do serviço");
            Assert.Same(login, Application.Current.MainPage);
            Assert.Null(App.UOW.UserRep.GetUser());

            Ambiente.Na(() => txtSenha.Text = "girassol");
            Ambiente.Clicar(entrar);
            var menu = Ambiente.Esperar(() => Application.Current.MainPage as FeedMainPage, "FeedMainPage");
            // The azul theme colors the navigation bar #3271ab and is announced on the output.
            Assert.Equal(Color.FromHex("#3271ab"), ((NavigationPage)menu.Detail).BarBackgroundColor);
            Assert.Contains("[tema] azul", Ambiente.Saida());
            var usuario = App.UOW.UserRep.GetUser();
            Assert.Equal("ana.souza", usuario.UserName);
            Assert.NotEqual(0, usuario.DataLogin);
            // The login time is stored, but the password is not.
            Assert.Null(usuario.Password);

            // A restart on the same database skips the login and restores the theme.
            Assert.IsType<FeedMainPage>(ambiente.Abrir(banco).MainPage);
            Assert.Equal("azul", App.LoginStatico.Theme);
        }

        [Fact]
        public void VisitanteVeOFeedSemSinoNemFiltro()
        {
            var login = (LoginView)ambiente.Abrir(Ambiente.NovoBanco()).MainPage;
            Ambiente.Clicar(login.FindByName<Button>("btnVisitante"));

            var home = Ambiente.Mostrada<HomePage>("o feed do visitante");
            var feed = (FeedPageViewModel)home.BindingContext;
            Ambiente.Esperar(() => feed.FilteredPublicacoes?.Count == 4, "o feed sincronizado");
            // A visitor has no static login, so no publication offers email.
            Assert.Null(App.LoginStatico);
            Assert.DoesNotContain(feed.FilteredPublicacoes, p => p.ShowEmail);
            Assert.Equal(new[] { "tbiBusca" }, Ambiente.Na(() => home.ToolbarItems.Select(t => t.StyleId).ToArray()));
            // Without a login, the bar takes the grey default color.
            Assert.Equal(Color.FromHex("#999a9a"), ((NavigationPage)((FeedMainPage)Application.Current.MainPage).Detail).BarBackgroundColor);
        }

        [Fact]
        public void MenuAbreCadaTela()
        {
            ambiente.Entrar();

            Ambiente.Menu<ListCalendario>("btnCalendario");
            Ambiente.Menu<ListCardapio>("btnCardapio");
            Ambiente.Menu<ListContatos>("btnContatos");
            Ambiente.Menu<ListNotifications>("btnNotificacoes");
            Ambiente.Menu<Settings>("btnConfiguracoes");
            Ambiente.Menu<HomePage>("btnInicio");
            // After the last menu choice, the side menu is closed.
            Assert.False(((FeedMainPage)Application.Current.MainPage).IsPresented);
        }

        [Fact]
        public void TokenVencidoERenovadoAntesDaSincronizacao()
        {
            var banco = ambiente.Entrar();
            var usuario = App.UOW.UserRep.GetUser();
            var tokenAntigo = usuario.AcessToken;
            // Sets the stored token to have expired a day ago, so the next start must renew it.
            usuario.TokenExpiresIn = DateTime.UtcNow.AddDays(-1);
            App.UOW.UserRep.Update(usuario);

            ambiente.Abrir(banco);

            var feed = (FeedPageViewModel)Ambiente.Mostrada<HomePage>("o feed").BindingContext;
            Ambiente.Esperar(() => App.UOW.UserRep.GetUser().AcessToken != tokenAntigo, "o token renovado");
            Ambiente.Esperar(() => feed.FilteredPublicacoes?.Count == 4 && !feed.ShowIndicator, "a sincronização");
            // The renewed token also expires later than the old one.
            Assert.True(App.UOW.UserRep.GetUser().TokenExpiresIn > usuario.TokenExpiresIn);
        }
    }
}
