using System;
using EvraRix.Models;
using EvraRix.Views.MainPage;
using Xamarin.Forms;
using Xunit;

namespace EvraRix.Tests
{
    [Collection("app")]
    public class InicioTests
    {
        readonly Ambiente ambiente;

        public InicioTests(Ambiente ambiente) => this.ambiente = ambiente;

        [Fact]
        public void InicioSemUsuarioMostraLoginEApagaDadosLocais()
        {
            var banco = Ambiente.NovoBanco();
            var uow = new UnitOfWork(banco);
            uow.FeedRep.Insert(new FeedUnidade { Id = Guid.NewGuid(), Titulo = "antiga" });
            uow.UserRep.Insert(new Models.Models.UserDTO { Id = Guid.NewGuid(), UserName = "ana.souza", DataLogin = 0 });

            var app = ambiente.Abrir(banco);

            Assert.IsType<LoginView>(app.MainPage);
            Assert.Empty(uow.FeedRep.GetAllItems());
            Assert.Null(uow.UserRep.GetUser());
        }
    }
}
