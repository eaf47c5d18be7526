/*
 * Checks the rules the screens rely on, mostly without opening pages. It covers the repositories'
 * upsert, seeding and removal, and how a locked database reports write errors. It also checks the
 * text and Brasília time helpers, the theme colors, the publication view models and a refused
 * token renewal. The first three tests build a UnitOfWork on a fresh database file, and the last
 * one logs in, changes the stored user and restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRix.Droid.Services;
using EvraRix.Models;
using EvraRix.Models.Models;
using EvraRix.ViewModel;
using EvraRix.Views.DetailPages;
using Xunit;

namespace EvraRix.Tests
{
    /// <summary>
    /// The rules that the jobs rest on, one group a part.
    /// </summary>
    [Collection("app")]
    public class RegrasTests : TesteDoApp
    {
        public RegrasTests(Ambiente ambiente) : base(ambiente)
        {
        }

        [Fact]
        public void RepositoriosGuardamLeituraConfiguracoesEUsuario()
        {
            var uow = new UnitOfWork(Ambiente.NovoBanco());

            // A sync that brings a publication again keeps its read mark.
            var publicacao = new PublicacaoUnidade { Id = Guid.NewGuid(), Titulo = "a", Tipo = "NOTICIA", Read = true };
            uow.PubRep.Insert(publicacao);
            // Inserting an existing Id updates that row: the title becomes b, while the read mark
            // from the first insert stays.
            uow.PubRep.Insert(new PublicacaoUnidade { Id = publicacao.Id, Titulo = "b", Tipo = "NOTICIA" });
            Assert.True(uow.PubRep.GetById(publicacao.Id).Read);
            Assert.Equal("b", uow.PubRep.GetById(publicacao.Id).Titulo);

            // The three switches are seeded once, and the defaults turn them all back on.
            var configuracao = uow.SettingsRep.GetAllItems()[0];
            configuracao.Value = false;
            uow.SettingsRep.Update(configuracao);
            // A second repository on the same file still sees three rows, so the seeding does not
            // repeat.
            Assert.Equal(3, new SettingsRepository(uow.SettingsRep.dbConn.DatabasePath).GetAllItems().Count);
            uow.SettingsRep.SetDefaultValues();
            Assert.All(uow.SettingsRep.GetAllItems(), s => Assert.True(s.Value));

            // A row without a name is not a user.
            uow.UserRep.Insert(new UserDTO { Id = Guid.NewGuid(), DeviceToken = "t" });
            Assert.Null(uow.UserRep.GetUser());
            // GetUser skips a row without a UserName, but passing true returns it anyway.
            Assert.NotNull(uow.UserRep.GetUser(true));

            // Removing ids that are not stored changes nothing else.
            uow.PubRep.Remove(new List<Guid> { Guid.NewGuid() });
            // Only the first publication is left after removing an unknown id.
            Assert.Single(uow.PubRep.GetAllItems());

            // Notifications are removed by their own key.
            uow.NotiRep.Insert(new NotifyModel { IdItem = Guid.NewGuid(), Tipo = "noticia" });
            // Removal takes the notification's integer Id, not its IdItem.
            uow.NotiRep.Remove(new List<int> { uow.NotiRep.GetFirstItem().Id });
            Assert.Empty(uow.NotiRep.GetAllItems());
        }

        [Fact]
        public void GravacaoQueFalhaChegaAoChamador()
        {
            var banco = Ambiente.NovoBanco();
            var uow = new UnitOfWork(banco);
            var contato = new ContatoUnidadeDTO { Id = Guid.NewGuid(), Titulo = "Secretaria" };
            uow.ContatoRep.Insert(contato);
            // With no busy timeout, a locked write fails at once instead of waiting.
            uow.ContatoRep.dbConn.BusyTimeout = TimeSpan.Zero;

            // Another connection holds the write lock, so every write here fails.
            var outra = new SQLite.SQLiteConnection(banco, true);
            outra.BeginTransaction();
            // Creating a table inside the open transaction holds SQLite's write lock until the
            // rollback.
            outra.Execute("create table trava (x int)");
            Assert.Throws<SQLite.SQLiteException>(() => uow.ContatoRep.Insert(new ContatoUnidadeDTO { Id = Guid.NewGuid() }));
            Assert.Throws<SQLite.SQLiteException>(() => uow.ContatoRep.Insert(new List<ContatoUnidadeDTO> { new ContatoUnidadeDTO { Id = Guid.NewGuid() } }));
            // The single insert, the list insert and the update each pass the SQLiteException up
            // to the caller.
            Assert.Throws<SQLite.SQLiteException>(() => uow.ContatoRep.Update(contato));
            outra.Rollback();
            // After the rollback, a null entity throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => uow.ContatoRep.Update((ContatoUnidadeDTO)null));
            // Only the contact inserted before the lock remains.
            Assert.Single(uow.ContatoRep.GetAllItems());
        }

        [Fact]
        public void TextosEDatas()
        {
            // Only the first character is raised and the rest lowered, so SÃO becomes São and
            // PAULO becomes paulo.
            Assert.Equal("São paulo", "sÃO pAULO".ToTitleCase());
            Assert.Equal("A", "a".ToTitleCase());
            Assert.Null(((string)null).ToTitleCase());

            var dataUtil = new DataUtil();
            var utc = new DateTime(2026, 12, 14, 12, 0, 0, DateTimeKind.Utc);
            // 12:00 UTC is 09:00 in Brasília, three hours behind, and the reverse conversion gives
            // back 12:00 UTC.
            Assert.Equal(new DateTime(2026, 12, 14, 9, 0, 0), dataUtil.ConvertToBrasiliaFromUtc(utc));
            Assert.Equal(utc, dataUtil.ConvertToUtcFromBrasilia(new DateTime(2026, 12, 14, 9, 0, 0)));
        }

        [Fact]
        public void TemasCoresETipos()
        {
            App.LoginStatico = null;
            // No login gives the grey default.
            Assert.Equal("#999a9a", App.GetColor());
            App.LoginStatico = new LoginViewModel { Theme = "VERMELHO" };
            Assert.Equal("#e64438", App.GetColor());
            Assert.Equal("logo_red.png", App.GetIconMenu());
            // The theme verde gets the same grey color, and the grey logo, as no login.
            App.LoginStatico.Theme = "verde";
            Assert.Equal("#999a9a", App.GetColor());
            Assert.Equal("logo_cinza.png", App.GetIconMenu());
            // LoginStatico is static, so it is reset for the other tests.
            App.LoginStatico = null;

            // Any type other than a circular is shown as news, with its unit's icon.
            var circular = new PublicacaoUnidadeViewModel(new PublicacaoUnidade { Tipo = "Circular", EmailsDeResposta = "a@b" }, "F7A945", userOn: false);
            var noticia = new PublicacaoUnidadeViewModel(new PublicacaoUnidade { Tipo = "evento", ImagemPrincipal = "https://x.example/f" }, "123456", userOn: true);
            // Circular is normalized to CIRCULAR, and with userOn false, ShowEmail stays false
            // despite the reply address.
            Assert.Equal(("CIRCULAR", true, "information_yellow.png", false), (circular.Tipo, circular.IsCircular, circular.Information, circular.ShowEmail));
            // evento becomes NOTICIA, and a main image gives a height of 200 and an address ending
            // in _medium.jpg.
            Assert.Equal(("NOTICIA", false, "information_black.png", 200.0), (noticia.Tipo, noticia.IsCircular, noticia.Information, noticia.Height));
            Assert.Equal("https://x.example/f_medium.jpg", noticia.ImagemPrincipal);

            var evento = new EventoViewModel(new EventoModel { Titulo = new string('a', 75) });
            // A 75-character title is cut to its first 70 characters plus three dots.
            Assert.Equal(new string('a', 70) + "...", evento.TituloFormatado);
        }

        [Fact]
        public void RenovacaoRecusadaParaASincronizacao()
        {
            var banco = ambiente.Entrar();
            var usuario = App.UOW.UserRep.GetUser();
            usuario.TokenExpiresIn = DateTime.UtcNow.AddDays(-1);
            usuario.RefreshToken = "desconhecido";
            App.UOW.UserRep.Update(usuario);
            // Removes one publication locally, so the test can see whether the sync restores it.
            App.UOW.PubRep.Remove(new List<Guid> { new Guid("b0000000-0000-0000-0000-000000000001") });
            App.UOW.ServiceRep.RemoveAll();

            ambiente.Abrir(banco);

            // The refused renewal stops the sync: the local feed stays as it was, the token too.
            var feed = (FeedPageViewModel)Ambiente.Mostrada<HomePage>("o feed").BindingContext;
            Ambiente.Esperar(() => feed.FilteredPublicacoes != null && !feed.ShowIndicator, "o fim da sincronização");
            // Four publications minus the removed one leaves three, so nothing was synced.
            Assert.Equal(3, feed.FilteredPublicacoes.Count);
            // The access token is unchanged because the renewal was refused.
            Assert.Equal(usuario.AcessToken, App.UOW.UserRep.GetUser().AcessToken);
        }
    }
}
