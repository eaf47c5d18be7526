/*
 * Drives the calendar screens end to end against the test service. It signs in, opens the calendar
 * from the menu, goes from a category to its events and then to one event's detail, and checks the
 * agenda and attendance buttons. It then checks a refresh after a removal on the service and a
 * refresh that fails. Each step reuses the pages and view models left by the one before, so the
 * order matters. Syncs finish asynchronously, so Ambiente.Esperar polls on the main thread instead
 * of asserting at once.
 */
using System.IO;
using System.Linq;
using EvraRix.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace EvraRix.Tests
{
    [Collection("app")]
    public class CalendarioTests : TesteDoApp
    {
        public CalendarioTests(Ambiente ambiente) : base(ambiente)
        {
        }

        [Fact]
        public void CalendarioMostraEventosAgendaEConfirmaPresenca()
        {
            ambiente.Entrar();
            var lista = Ambiente.Menu<ListCalendario>("btnCalendario");
            var calendario = (CalendarioViewModel)lista.BindingContext;
            // The categories arrive from an asynchronous sync, so the count is polled until both
            // are there and the loading flag has dropped.
            Ambiente.Esperar(() => calendario.Categorias.Count == 2 && !calendario.ShowLoading, "as categorias");
            Assert.Equal(new[] { "Provas", "Eventos" }, calendario.Categorias.Select(c => c.Titulo));
            Assert.Equal(new[] { "#e64438", "#3271ab" }, calendario.Categorias.Select(c => c.Cor));

            // A category with only ended events has nothing to show.
            var lstCalendar = lista.FindByName<ListView>("lstCalendar");
            Ambiente.Na(() => lstCalendar.SelectedItem = calendario.Categorias[0]);
            Assert.True(((EventoCategoriaViewModel)Ambiente.Mostrada<ListDatas>("as provas").BindingContext).HasntItems);
            Ambiente.Voltar();

            Ambiente.Na(() => lstCalendar.SelectedItem = calendario.Categorias[1]);
            var datas = Ambiente.Mostrada<ListDatas>("os eventos");
            var eventos = (EventoCategoriaViewModel)datas.BindingContext;
            Assert.Equal(new[] { "Passeio ao museu", "Formatura" }, eventos.Eventos.Select(e => e.Titulo));

            Ambiente.Na(() => datas.FindByName<ListView>("lstData").SelectedItem = eventos.Eventos[1]);
            var detalhe = Ambiente.Mostrada<DetalheEvento>("a formatura");
            var formatura = (EventoViewModel)detalhe.BindingContext;
            Assert.Equal("10 de dezembro de 2099", formatura.Data);
            Assert.Equal("Rua das Palmeiras, 100", formatura.Endereco);

            // The detail page's action buttons sit in the last StackLayout of its content; the
            // first writes the [agenda] line and the second confirms attendance, as the asserts
            // below show.
            var botoes = ((StackLayout)((StackLayout)detalhe.Content).Children.Last()).Children.Cast<Button>().ToArray();
            // Clears the captured console so the next assert sees only what this click wrote.
            Ambiente.Saida();
            Ambiente.Clicar(botoes[0]);
            Assert.Contains("[agenda] Formatura | Rua das Palmeiras, 100 | 2099-12-10 19:00 | 2099-12-10 22:00", Ambiente.Saida());

            Assert.True(botoes[1].IsVisible);
            Ambiente.Clicar(botoes[1]);
            // Confirmation is a POST to the service, which needs the signed-in user's token; the
            // button hides once the answer has come back.
            Ambiente.Esperar(() => !botoes[1].IsVisible, "a confirmação");
            Assert.Contains("[alerta]  Presença confirmada: Formatura", Ambiente.Saida());

            // Reopened from the list, the event stays confirmed.
            Ambiente.Na(() => lista.FindByName<ListView>("lstCalendar").RefreshCommand.Execute(null));
            Ambiente.Esperar(() => !calendario.ShowLoading, "a sincronização");
            Assert.False(calendario.Categorias[1].Eventos.Single(e => e.Titulo == "Formatura").ConfirmacaoDePresenca);

            // An event removed on the service is gone after a pull to refresh.
            ambiente.Remover("Calendario", "Categorias", "Eventos", "e0000000-0000-0000-0000-000000000002");
            Ambiente.Na(() => lista.FindByName<ListView>("lstCalendar").RefreshCommand.Execute(null));
            Ambiente.Esperar(() => calendario.Categorias[1].Eventos.Count == 1, "o evento removido");
            Ambiente.Esperar(() => calendario.EventosExcluidos.SingleOrDefault()?.Id.ToString() == "e0000000-0000-0000-0000-000000000002", "o evento excluído");

            // A failed sync keeps the list, stops the indicator and says why.
            File.WriteAllText(ambiente.Dados, "");
            Ambiente.Na(() => lista.FindByName<ListView>("lstCalendar").RefreshCommand.Execute(null));
            Ambiente.Esperar(() => Ambiente.Saida().Contains("[alerta]  Ocorreu um erro ao acessar o serviço da web"), "o aviso");
            Assert.False(calendario.ShowLoading);
            Assert.Equal(2, calendario.Categorias.Count);
        }
    }
}
