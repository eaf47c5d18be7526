/*
 * Opens the contacts list from the menu and checks each unit's color. It then opens the first
 * contact's detail and fires every tap on it, comparing the lines written for the map, dialer,
 * email, browser and social apps. Finally it removes a contact on the service and refreshes the
 * list to see it gone.
 */
using System.Collections.Generic;
using System.Linq;
using EvraRix.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace EvraRix.Tests
{
    [Collection("app")]
    public class ContatosTests : TesteDoApp
    {
        public ContatosTests(Ambiente ambiente) : base(ambiente)
        {
        }

        /// <summary>
        /// Walks the logical children depth-first, taking each View's own taps before those of its
        /// descendants. This order fixes the order of the output lines asserted below.
        /// </summary>
        static IEnumerable<TapGestureRecognizer> Toques(Element raiz) =>
            ((IElementController)raiz).LogicalChildren.SelectMany(filho =>
                (filho is View view ? view.GestureRecognizers.OfType<TapGestureRecognizer>() : Enumerable.Empty<TapGestureRecognizer>()).Concat(Toques(filho)));

        [Fact]
        public void ContatosMostramDetalheEAbremNoTelefone()
        {
            ambiente.Entrar();
            var lista = Ambiente.Menu<ListContatos>("btnContatos");
            var contatos = (ContatoViewModel)lista.BindingContext;
            // Waits until both contacts are in and loading has finished.
            Ambiente.Esperar(() => contatos.ContatoUnidade?.Count == 2 && !contatos.ShowLoading, "os contatos");
            Assert.Equal(new[] { "#3271ab", "#ee7c31" }, contatos.ContatoUnidade.Select(c => c.Cor));

            var lstContato = lista.FindByName<ListView>("lstContato");
            Ambiente.Na(() => lstContato.SelectedItem = contatos.ContatoUnidade[0]);
            var detalhe = Ambiente.Mostrada<DetailContato>("a secretaria");
            var secretaria = (ContatoUnidadeViewModel)detalhe.BindingContext;
            Assert.Equal("7h às 17h", secretaria.HorarioAtendimento);
            Assert.True(secretaria.HasWebSite && secretaria.HasFacebook && secretaria.HasTwitter);

            Ambiente.Saida();
            // The tree is walked once into a list, and then each tap's command runs in its own
            // call.
            foreach (var toque in Ambiente.Na(() => Toques(detalhe).ToList()))
                Ambiente.Na(() => toque.Command.Execute(null));
            Assert.Equal(new[]
            {
                "[mapa] Secretaria | Rua das Palmeiras, 100",
                "[discador] (11) 3333-0001",
                "[email] secretaria@escola.example | Secretaria",
                "[navegador] https://escola.example",
                "[facebook] 100200 | /escola",
                "[twitter] 400500 | /escola_tw"
            }, Ambiente.Saida().Split('\n', System.StringSplitOptions.RemoveEmptyEntries));

            var coordenacao = contatos.ContatoUnidade[1];
            // The second contact has none of the three links.
            Assert.False(coordenacao.HasWebSite || coordenacao.HasFacebook || coordenacao.HasTwitter);

            // A contact removed on the service is gone after a pull to refresh.
            ambiente.Remover("Contato", "Contatos", null, "90000000-0000-0000-0000-000000000002");
            Ambiente.Na(() => lstContato.RefreshCommand.Execute(null));
            // The list drops from two contacts to one.
            Ambiente.Esperar(() => contatos.ContatoUnidade.Count == 1 && !contatos.ShowLoading, "o contato removido");
        }
    }
}
