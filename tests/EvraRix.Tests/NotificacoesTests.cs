/*
 * Inserts four notifications, one of each type, into the local table and checks the bell count and
 * the page each one opens. The news item opens from storage, the circular and the event are
 * fetched from the service, and the plain message returns to a new home page. Ids the service
 * lacks leave the list in place, and every read mark survives a restart.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using EvraRix.Controls;
using EvraRix.ViewModel;
using EvraRix.Views.DetailPages;
using Xamarin.Forms;
using Xunit;

namespace EvraRix.Tests
{
    [Collection("app")]
    public class NotificacoesTests : TesteDoApp
    {
        public NotificacoesTests(Ambiente ambiente) : base(ambiente)
        {
        }

        [Fact]
        public void NotificacoesContamNoSinoEAbremOItem()
        {
            var banco = ambiente.Entrar();
            var home = (HomePage)Ambiente.Mostrada();
            var feed = (FeedPageViewModel)home.BindingContext;

            // A publication that the phone has not synced yet.
            var nova = Guid.NewGuid();
            // Adds a circular on the service only, so opening its notification must fetch it.
            ambiente.Editar(d => d["Feed"]["Unidades"][1]["Publicacoes"].AsArray().Add(new JsonObject
            {
                ["Id"] = nova, ["PublicacaoUnidadeId"] = "a0000000-0000-0000-0000-000000000002", ["Tipo"] = "CIRCULAR",
                ["Titulo"] = "Circular nova", ["Resumo"] = "", ["Texto"] = "", ["DataPublicacao"] = DateTime.Now, ["ModifiedAt"] = DateTime.Now
            }));

            // Rows as FirebaseService stores each push, then its signal to the app.
            foreach (var (tipo, id) in new[] { ("noticia", "b0000000-0000-0000-0000-000000000001"), ("circular", nova.ToString()), ("evento", "e0000000-0000-0000-0000-000000000001"), ("mensagem", Guid.NewGuid().ToString()) })
                App.UOW.NotiRep.dbConn.Execute("Insert into notificacoes (iditem, titulo, tipo, data, message, read) values (?,?,?,?,?,?)", id, "Aviso de " + tipo, tipo, DateTime.UtcNow.AddMinutes(App.UOW.NotiRep.GetAllItems().Count), "mensagem", false);
            Ambiente.Na(() => App.newNotification = true);
            // Four unread rows pick the bell icon with a count of four.
            Assert.Equal("notification_4.png", feed.BellIcon);

            Ambiente.Na(() => ((BindableToolBarItem)home.ToolbarItems.Single(t => t.StyleId == "tbiSino")).Command.Execute(null));
            var pagina = Ambiente.Mostrada<ListNotifications>("as notificações");
            var notificacoes = (NotificationViewModel)pagina.BindingContext;
            Assert.Equal(new[] { "mensagem", "evento", "circular", "noticia" }, notificacoes.ListNotifications.Select(n => n.Tipo));
            // The oldest row, the news item, shows its UTC date as day/month.
            Assert.Equal(DateTime.UtcNow.ToString("dd/MM"), notificacoes.ListNotifications[3].FormattedDate);
            var lista = pagina.FindByName<ListView>("lstNotifications");

            Ambiente.Na(() => lista.SelectedItem = notificacoes.ListNotifications[3]);
            Assert.Equal("Feira de Ciências", ((PublicacaoUnidadeViewModel)Ambiente.Mostrada<NoticiaDetail>("a notícia guardada").BindingContext).Titulo);
            // Opening one notification lowers the bell count to three.
            Assert.Equal("notification_3.png", feed.BellIcon);
            Ambiente.Voltar();

            Ambiente.Na(() => lista.SelectedItem = notificacoes.ListNotifications[2]);
            Ambiente.Esperar(() => (Ambiente.Mostrada().BindingContext as PublicacaoUnidadeViewModel)?.Titulo == "Circular nova", "a circular buscada");
            Ambiente.Voltar();

            Ambiente.Na(() => lista.SelectedItem = notificacoes.ListNotifications[1]);
            Ambiente.Esperar(() => (Ambiente.Mostrada().BindingContext as EventoViewModel)?.Titulo == "Formatura", "o evento buscado");
            Assert.IsType<DetalheEvento>(Ambiente.Mostrada());
            Ambiente.Voltar();

            // An item that the service no longer has opens no page.
            foreach (var tipo in new[] { "circular", "evento" })
            {
                Ambiente.Saida();
                // A random id matches nothing, so the fetch ends without a page and the list stays
                // shown.
                App.NavigateTo(tipo, Guid.NewGuid());
                Ambiente.Esperar(() => Ambiente.Saida().Contains("[carregando] fim"), "o fim da busca");
                Assert.Same(pagina, Ambiente.Mostrada());
            }

            Ambiente.Na(() => lista.SelectedItem = notificacoes.ListNotifications[0]);
            // The plain message opens a fresh HomePage, and with all four read the bell shows no
            // count.
            Ambiente.Esperar(() => Ambiente.Mostrada() is HomePage nova && nova != home, "um HomePage novo");
            Assert.Equal("bell.png", feed.BellIcon);

            ambiente.Abrir(banco);
            // The read marks were stored in the database, not only kept in memory.
            Assert.All(App.UOW.NotiRep.GetAllItems(), n => Assert.True(n.Read));
        }
    }
}
