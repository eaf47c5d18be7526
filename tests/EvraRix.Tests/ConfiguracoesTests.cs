/*
 * Drives the settings page of a logged-in app through its three notification switches, its
 * privacy-policy button and its disconnect button. Each check reopens the page or restarts the app
 * on the same database, so the switch state is read back from what was stored and not from the
 * cell that was just changed.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EvraRix.Views.MainPage;
using Xamarin.Forms;
using Xunit;

namespace EvraRix.Tests
{
    [Collection("app")]
    public class ConfiguracoesTests : TesteDoApp
    {
        public ConfiguracoesTests(Ambiente ambiente) : base(ambiente)
        {
        }

        /// <summary>
        /// Casts every templated cell of listNotifyConfig to SwitchCell, in the order asserted
        /// below: Calendário, Circulares, Notícias.
        /// </summary>
        static SwitchCell[] Chaves(Settings pagina) => Ambiente.Na(() =>
        {
            var lista = pagina.FindByName<ListView>("listNotifyConfig");
            return ((ITemplatedItemsView<Cell>)lista).TemplatedItems.Cast<SwitchCell>().ToArray();
        });

        [Fact]
        public async Task ConfiguracoesGuardamChavesMostramPoliticaEDesconectam()
        {
            var banco = ambiente.Entrar();
            var chaves = Chaves(Ambiente.Menu<Settings>("btnConfiguracoes"));
            Assert.Equal(new[] { "Calendário", "Circulares", "Notícias" }, chaves.Select(c => c.Text));
            Assert.All(chaves, c => Assert.True(c.On));

            // Turns off Notícias, the third switch.
            Ambiente.Na(() => chaves[2].On = false);
            Assert.False(Chaves(Ambiente.Menu<Settings>("btnConfiguracoes"))[2].On);
            ambiente.Abrir(banco);
            var pagina = Ambiente.Menu<Settings>("btnConfiguracoes");
            Assert.False(Chaves(pagina)[2].On);

            // The policy goes to the phone's browser, at an address that the service answers.
            var botoes = ((StackLayout)((StackLayout)pagina.Content).Children.Last()).Children.OfType<Button>().ToArray();
            Ambiente.Saida();
            Ambiente.Clicar(botoes[0]);
            // The click writes one line tagged [navegador], and stripping the tag leaves the bare
            // address.
            var endereco = Ambiente.Saida().Trim().Replace("[navegador] ", "");
            Assert.Equal($"{ambiente.Endereco}/politica-de-privacidade", endereco);
            Assert.Contains("Política de privacidade", await new HttpClient().GetStringAsync(endereco));

            // The second button disconnects. The app returns to LoginView, forgets the static
            // login and stays on LoginView after a restart, with every switch back on.
            Ambiente.Clicar(botoes[1]);
            Assert.IsType<LoginView>(Application.Current.MainPage);
            Assert.Null(App.LoginStatico);
            Assert.IsType<LoginView>(ambiente.Abrir(banco).MainPage);
            Assert.All(App.UOW.SettingsRep.GetAllItems(), s => Assert.True(s.Value));
        }
    }
}
