/*
 * Exercises the home feed of a logged-in user. It covers the filter buttons, the search and a pull
 * to refresh after changes made on the service. It then checks a publication's detail, with its
 * HTML text, reply email and photo gallery. The second test also restarts on the same database to
 * see that the read mark survives a sync.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using EvraRix.Controls;
using EvraRix.Host;
using EvraRix.ViewModel;
using EvraRix.Views.DetailPages;
using EvraRix.Views.Popup;
using Xamarin.Forms;
using Xunit;

namespace EvraRix.Tests
{
    [Collection("app")]
    public class FeedTests : TesteDoApp
    {
        public FeedTests(Ambiente ambiente) : base(ambiente)
        {
        }

        /// <summary>
        /// Returns the titles of the filtered list in display order, read through Ambiente.Na.
        /// </summary>
        static string[] Titulos(FeedPageViewModel feed) => Ambiente.Na(() => feed.FilteredPublicacoes.Select(p => p.Titulo).ToArray());

        [Fact]
        public void FeedFiltraBuscaEAtualiza()
        {
            ambiente.Entrar();
            var home = (HomePage)Ambiente.Mostrada();
            var feed = (FeedPageViewModel)home.BindingContext;

            Assert.Equal(new[] { "Reunião de pais", "Feira de Ciências", "Vacinação", "Festa junina" }, Titulos(feed));
            // The first two publications share one unit's color, and the last two share the
            // other's.
            Assert.Equal(new[] { "#3271ab", "#3271ab", "#ee7c31", "#ee7c31" }, feed.FilteredPublicacoes.Select(p => p.Cor));
            // A logged-in user gets three toolbar items, while a visitor gets only the search
            // item.
            Assert.Equal(3, home.ToolbarItems.Count);

            Ambiente.Clicar(home.FindByName<Button>("btnCirculares"));
            // The circulars filter keeps two of the four.
            Assert.Equal(new[] { "Reunião de pais", "Vacinação" }, Titulos(feed));

            // A search looks in every publication; an empty one goes back to the filter.
            var busca = home.FindByName<SearchBar>("searchBar");
            // The search matches Feira de Ciências, whose text mentions the sistema solar, even
            // though it is not a circular. So the search ignores case and ignores the active
            // filter.
            Ambiente.Na(() => busca.Text = "SISTEMA");
            Ambiente.Esperar(() => Titulos(feed).SequenceEqual(new[] { "Feira de Ciências" }), "a busca");
            Ambiente.Na(() => busca.Text = "");
            // Two titles means the circulars filter came back, not the full list.
            Ambiente.Esperar(() => Titulos(feed).Length == 2, "a volta ao filtro");
            Ambiente.Clicar(home.FindByName<Button>("btnTodos"));
            Assert.Equal(4, Titulos(feed).Length);

            // Removes Vacinação on the service and adds a news item to the second unit. The
            // refreshed list below shows both changes, with the new item first.
            ambiente.Remover("Feed", "Unidades", "Publicacoes", "b0000000-0000-0000-0000-000000000003");
            ambiente.Editar(d => d["Feed"]["Unidades"][1]["Publicacoes"].AsArray().Add(new JsonObject
            {
                ["Id"] = Guid.NewGuid(), ["PublicacaoUnidadeId"] = "a0000000-0000-0000-0000-000000000002", ["Tipo"] = "NOTICIA",
                ["Titulo"] = "Nova notícia", ["Resumo"] = "", ["Texto"] = "", ["DataPublicacao"] = DateTime.Now, ["ModifiedAt"] = DateTime.Now
            }));
            var lista = home.FindByName<ListView>("lstFeed");
            var foraDaThreadPrincipal = false;
            // Records any change of FilteredPublicacoes raised off the main thread during the
            // refresh.
            feed.PropertyChanged += (s, e) => foraDaThreadPrincipal |= e.PropertyName == nameof(feed.FilteredPublicacoes) && !Plataforma.Principal.EhAtual;
            Ambiente.Na(() => lista.RefreshCommand.Execute(null));
            Ambiente.Esperar(() => Titulos(feed).SequenceEqual(new[] { "Nova notícia", "Reunião de pais", "Feira de Ciências", "Festa junina" }), "o feed atualizado");
            Assert.False(foraDaThreadPrincipal);
        }

        [Fact]
        public void PublicacaoMostraTextoGaleriaEEmail()
        {
            var banco = ambiente.Entrar();
            var home = (HomePage)Ambiente.Mostrada();
            var feed = (FeedPageViewModel)home.BindingContext;
            var feira = feed.FilteredPublicacoes.Single(p => p.Titulo == "Feira de Ciências");

            // Selecting a publication opens its detail with the same view model and marks it read.
            Ambiente.Na(() => home.FindByName<ListView>("lstFeed").SelectedItem = feira);
            var detalhe = Ambiente.Mostrada<NoticiaDetail>("NoticiaDetail");
            Assert.Same(feira, detalhe.BindingContext);
            Assert.Equal("<p>A <strong>feira</strong> mostra o sistema solar.</p>", Ambiente.Na(() => Ambiente.Achar<HtmlLabel>(detalhe).Text.Trim()));
            Assert.True(feira.Read);

            Ambiente.Saida();
            Assert.True(feira.ShowEmail);
            Ambiente.Na(() => feira.OpenMail.Execute(null));
            // The email subject joins the type and the title.
            Assert.Contains("[email] secretaria@escola.example | NOTICIA - Feira de Ciências", Ambiente.Saida());

            // The gallery opens over the publication, moves a photo at a time and stops at the first.
            var imagem = (TapGestureRecognizer)detalhe.FindByName<RelativeLayout>("rlvImagemsPrincipal").GestureRecognizers[0];
            Ambiente.Na(() => imagem.Command.Execute(null));
            var galeria = Ambiente.Mostrada<ImagePopupGallery>("a galeria");
            var fotos = (ImagePopupGalleryViewModel)galeria.BindingContext;
            // The first page label is awaited before the buttons are pressed.
            Ambiente.Esperar(() => fotos.Paginacao == "Foto 1 de 3", "a primeira foto");
            Ambiente.Clicar(galeria.FindByName<Button>("btnProxima"));
            Assert.Equal("Foto 2 de 3", fotos.Paginacao);
            Ambiente.Clicar(galeria.FindByName<Button>("btnAnterior"));
            // Two steps back from photo 2 still leave photo 1.
            Ambiente.Clicar(galeria.FindByName<Button>("btnAnterior"));
            Assert.Equal("Foto 1 de 3", fotos.Paginacao);

            Ambiente.Na(() => fotos.Images[0].ShowZoomContainerCommand.Execute(null));
            var zoom = Ambiente.Mostrada<ZoomImageView>("o zoom");
            // The zoom shows the medium version of the first photo.
            Assert.Equal(new Uri("https://imagens.escola.example/foto1_medium.jpg"), ((ImagesGallery)zoom.BindingContext).ImgSource);
            Ambiente.Clicar(zoom.FindByName<Button>("btnFechar"));
            // Closing the zoom returns to the gallery, and closing the gallery returns to the
            // publication.
            Ambiente.Mostrada<ImagePopupGallery>("a galeria de novo");
            Ambiente.Clicar(galeria.FindByName<Button>("btnFechar"));
            Ambiente.Mostrada<NoticiaDetail>("a publicação de novo");

            // With the service down the gallery says so.
            File.WriteAllText(ambiente.Dados, "");
            Ambiente.Na(() => imagem.Command.Execute(null));
            Ambiente.Esperar(() => Ambiente.Saida().Contains("[alerta]  Ocorreu um erro na recuperação das fotos"), "o aviso da galeria");
            // The gallery still opens, empty, and is closed before the data is restored.
            Ambiente.Clicar(Ambiente.Mostrada<ImagePopupGallery>("a galeria vazia").FindByName<Button>("btnFechar"));
            // Restores the service data so the restart below syncs normally.
            ambiente.Restaurar();

            // Still read after a restart and a sync.
            ambiente.Abrir(banco);
            var novoFeed = (FeedPageViewModel)Ambiente.Mostrada<HomePage>("o feed").BindingContext;
            Ambiente.Esperar(() => novoFeed.FilteredPublicacoes?.Count == 4 && !novoFeed.ShowIndicator, "a sincronização");
            // The read mark set above outlives a restart and a full sync of four publications.
            Assert.True(novoFeed.FilteredPublicacoes.Single(p => p.Titulo == "Feira de Ciências").Read);
        }
    }
}
