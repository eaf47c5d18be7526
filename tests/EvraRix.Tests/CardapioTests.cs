/*
 * Checks the weekly menu screen against the menus Ambiente adds for this week and the two weeks
 * before it. It covers the unit list, a unit with no days, the current week's Monday and
 * Wednesday, and stepping back and forward one week at a time. It also checks a refresh after a
 * menu is removed on the service and a refresh that fails. Dates are worked out in the same
 * Brasília time zone as the fixture, so the expected week matches whatever day the test runs.
 */
using System;
using System.IO;
using System.Linq;
using EvraRix.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace EvraRix.Tests
{
    [Collection("app")]
    public class CardapioTests : TesteDoApp
    {
        public CardapioTests(Ambiente ambiente) : base(ambiente)
        {
        }

        [Fact]
        public void CardapioMostraASemanaEAndaUmaSemanaPorVez()
        {
            ambiente.Entrar();
            var lista = Ambiente.Menu<ListCardapio>("btnCardapio");
            var cardapio = (CardapioViewModel)lista.BindingContext;
            Ambiente.Esperar(() => cardapio.MenuUnidade?.Count == 2 && !cardapio.ShowLoading, "as unidades");
            Assert.Equal(new[] { "Infantil", "Fundamental" }, cardapio.MenuUnidade.Select(m => m.Titulo));

            var lstCardapio = lista.FindByName<ListView>("lstCardapio");
            Ambiente.Na(() => lstCardapio.SelectedItem = cardapio.MenuUnidade[0]);
            // The first unit listed has no menus; the fixture's menus show up under the second
            // one.
            Assert.True(((MenuUnidadeViewModel)Ambiente.Mostrada<CardapioDetail>("a unidade sem dias").BindingContext).HasntItems);
            Ambiente.Voltar();

            Ambiente.Na(() => lstCardapio.SelectedItem = cardapio.MenuUnidade[1]);
            var semana = (MenuUnidadeViewModel)Ambiente.Mostrada<CardapioDetail>("a semana").BindingContext;
            var hoje = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("America/Sao_Paulo")).Date;
            // Sunday of the current week: on a Thursday DayOfWeek is 4, so domingo is four days
            // back and Monday is domingo + 1.
            var domingo = hoje.AddDays(-(int)hoje.DayOfWeek);
            Assert.Equal(new[] { domingo.AddDays(1), domingo.AddDays(3) }, semana.Menus.Select(m => m.Data));
            Assert.Equal($"Cardápio de {domingo.AddDays(1):dd/MM}", semana.Menus[0].Cardapio);
            Assert.StartsWith("Seg", semana.Menus[0].DescricaoDia);
            // Mes is compared in lower case with the pt-BR name of Monday's month.
            Assert.Equal(domingo.AddDays(1).ToString("MMMM", new System.Globalization.CultureInfo("pt-BR")), semana.Mes.ToLower());

            // Previous goes back a week at a time and stops at the first; next stops at this week.
            Ambiente.Na(() => semana.PrevItemsCommand.Execute(null));
            // One step back lands on the previous week's Monday, domingo − 6. The next two steps
            // reach domingo − 13 and then stay there, since no earlier week was added.
            Assert.Equal(domingo.AddDays(-6), semana.Menus[0].Data);
            Ambiente.Na(() => semana.PrevItemsCommand.Execute(null));
            Ambiente.Na(() => semana.PrevItemsCommand.Execute(null));
            Assert.Equal(domingo.AddDays(-13), semana.Menus[0].Data);
            Ambiente.Na(() => semana.NextItemsCommand.Execute(null));
            Ambiente.Na(() => semana.NextItemsCommand.Execute(null));
            Ambiente.Na(() => semana.NextItemsCommand.Execute(null));
            // From domingo − 13, the first step forward reaches domingo − 6 and the second reaches
            // domingo + 1. The third step stays on the current week.
            Assert.Equal(domingo.AddDays(1), semana.Menus[0].Data);

            // A menu removed on the service is gone after a pull to refresh.
            var removido = semana.Menus[1].Id.ToString();
            Ambiente.Voltar();
            ambiente.Remover("Cardapio", "Unidades", "Menus", removido);
            Ambiente.Na(() => lstCardapio.RefreshCommand.Execute(null));
            // Waits for the sync to finish and for the unit's model to hold five menus once the
            // removed one is gone.
            Ambiente.Esperar(() => cardapio.MenuUnidade[1].Model.Menus.Count == 5 && !cardapio.ShowLoading, "o cardápio atualizado");

            // A failed sync keeps the menus, stops the indicator and says why.
            File.WriteAllText(ambiente.Dados, "");
            Ambiente.Na(() => lstCardapio.RefreshCommand.Execute(null));
            Ambiente.Esperar(() => Ambiente.Saida().Contains("[alerta]  Ocorreu um erro ao acessar o serviço da web"), "o aviso");
            Assert.False(cardapio.ShowLoading);
            Assert.Equal(2, cardapio.MenuUnidade.Count);
        }
    }
}
