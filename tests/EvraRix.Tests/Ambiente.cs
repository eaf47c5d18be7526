using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using EvraRix.Host;
using EvraRix.SchoolApi;
using EvraRix.Views.MainPage;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvraRix.Tests
{
    /// <summary>
    /// SchoolApi on a free loopback port with a copy of dados.json, the host's platform, and the
    /// console captured to read what the phone was asked to open.
    /// </summary>
    public class Ambiente : IDisposable
    {
        static readonly StringWriter console = new StringWriter();
        readonly WebApplication servidor;
        readonly string original;

        public string Dados { get; } = Path.Combine(Path.GetTempPath(), $"evrarix-{Guid.NewGuid():N}.json");
        public string Endereco { get; }

        public Ambiente()
        {
            System.Console.SetOut(TextWriter.Synchronized(console));
            File.Copy("dados.json", Dados);
            CardapioDestasSemanas();
            original = File.ReadAllText(Dados);
            var porta = PortaLivre();
            Endereco = $"http://127.0.0.1:{porta}";
            servidor = Servidor.Criar(new[] { "--urls", Endereco, "--Logging:LogLevel:Default=Warning", Dados });
            servidor.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("EVRARIX_API_URL", Endereco);
            Plataforma.Iniciar();
        }

        public void Dispose() => servidor.StopAsync().GetAwaiter().GetResult();

        static int PortaLivre()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return porta;
        }

        /// <summary>
        /// The first menu unit gets Monday and Wednesday of this week (Brasília) and of the two
        /// weeks before, so that the current week is there whatever the test's date.
        /// </summary>
        void CardapioDestasSemanas()
        {
            var hoje = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById("America/Sao_Paulo")).Date;
            var domingo = hoje.AddDays(-(int)hoje.DayOfWeek);
            Editar(d =>
            {
                var unidade = d["Cardapio"]["Unidades"][0];
                foreach (var dia in new[] { -13, -11, -6, -4, 1, 3 })
                    unidade["Menus"].AsArray().Add(new JsonObject
                    {
                        ["Id"] = Guid.NewGuid(),
                        ["MenuUnidadeId"] = unidade["Id"].DeepClone(),
                        ["Data"] = domingo.AddDays(dia),
                        ["Cardapio"] = $"Cardápio de {domingo.AddDays(dia):dd/MM}",
                        ["ModifiedAt"] = "2026-01-01T08:00:00"
                    });
            });
        }

        /// <summary>
        /// Puts back the data file as the fixture made it, before each test.
        /// </summary>
        public void Restaurar() => File.WriteAllText(Dados, original);

        /// <summary>
        /// Edits the data file that SchoolApi reads at every request.
        /// </summary>
        public void Editar(Action<JsonNode> edicao)
        {
            var dados = JsonNode.Parse(File.ReadAllText(Dados));
            edicao(dados);
            File.WriteAllText(Dados, dados.ToJsonString());
        }

        /// <summary>
        /// Removes the item of that id from its group and lists it as removed now.
        /// </summary>
        public void Remover(string secao, string grupos, string itens, string id)
        {
            Editar(d =>
            {
                foreach (var grupo in d[secao][grupos].AsArray())
                {
                    var lista = itens == null ? d[secao][grupos].AsArray() : grupo[itens].AsArray();
                    var item = lista.FirstOrDefault(i => (string)i["Id"] == id);
                    if (item != null)
                    {
                        lista.Remove(item);
                        break;
                    }
                }
                d[secao]["Removidos"].AsArray().Add(new JsonObject { ["Id"] = id, ["RemovidoEm"] = DateTime.Now });
            });
        }

        /// <summary>
        /// What was written to the console since the last call.
        /// </summary>
        public static string Saida()
        {
            lock (console)
            {
                var texto = console.ToString();
                console.GetStringBuilder().Clear();
                return texto;
            }
        }

        /// <summary>
        /// A new start of the app on that database, as the phone would start it.
        /// </summary>
        public App Abrir(string banco)
        {
            App.LoginStatico = null;
            return Na(() => new App(banco, DependencyService.Get<IOpenApp>().DeviceToken()));
        }

        public static string NovoBanco() => Path.Combine(Path.GetTempPath(), $"evrarix-{Guid.NewGuid():N}.db3");

        /// <summary>
        /// Runs on the main thread; a main thread that stays busy for thirty seconds fails the test.
        /// </summary>
        public static T Na<T>(Func<T> funcao)
        {
            if (Plataforma.Principal.EhAtual)
                return funcao();
            var tarefa = System.Threading.Tasks.Task.Run(() => Plataforma.NaThreadPrincipal(funcao));
            if (!tarefa.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("A thread principal não respondeu");
            return tarefa.Result;
        }

        public static void Na(Action acao) => Plataforma.NaThreadPrincipal(() => { acao(); return true; });

        /// <summary>
        /// Waits, up to twenty seconds, until the condition holds on the main thread.
        /// </summary>
        public static void Esperar(Func<bool> condicao, string oQue) => Esperar(() => condicao() ? "" : null, oQue);

        /// <summary>
        /// Waits, up to twenty seconds, until the function gives a value on the main thread.
        /// </summary>
        public static T Esperar<T>(Func<T> valor, string oQue) where T : class
        {
            var limite = DateTime.UtcNow.AddSeconds(20);
            T resultado;
            while ((resultado = Na(valor)) == null)
            {
                if (DateTime.UtcNow > limite)
                    throw new TimeoutException($"Esperando: {oQue}" + Saida());
                Thread.Sleep(50);
            }
            return resultado;
        }

        /// <summary>
        /// The page on screen: the top popup, else the page shown inside the menu's navigation.
        /// </summary>
        public static Page Mostrada()
        {
            var principal = Application.Current.MainPage;
            var pagina = principal.Navigation.ModalStack.LastOrDefault() ?? (principal as FlyoutPage)?.Detail ?? principal;
            return pagina is NavigationPage navegacao ? navegacao.CurrentPage : pagina;
        }

        public static T Mostrada<T>(string oQue) where T : Page
        {
            Esperar(() => Mostrada() is T, oQue);
            return (T)Na(() => Mostrada());
        }

        /// <summary>
        /// The back button of the menu's navigation.
        /// </summary>
        public static void Voltar() => Na(() => ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync());

        public static void Clicar(Button botao) => Na(() => botao.Command.Execute(botao.CommandParameter));

        /// <summary>
        /// Signs in through LoginView on a new database and waits for the feed.
        /// </summary>
        public string Entrar()
        {
            var banco = NovoBanco();
            var app = Abrir(banco);
            var login = (LoginView)app.MainPage;
            Na(() =>
            {
                login.FindByName<Entry>("txtLogin").Text = "ana.souza";
                login.FindByName<Entry>("txtSenha").Text = "girassol";
            });
            Clicar(login.FindByName<Button>("btnEntrar"));
            Mostrada<Views.DetailPages.HomePage>("o feed depois de entrar");
            var feed = (ViewModel.FeedPageViewModel)Na(() => Mostrada().BindingContext);
            Esperar(() => feed.FilteredPublicacoes?.Count == 4 && !feed.ShowIndicator, "o feed sincronizado");
            return banco;
        }

        /// <summary>
        /// Opens a screen from the menu, as a tap on its entry.
        /// </summary>
        public static T Menu<T>(string botao) where T : Page
        {
            var menu = (FeedMainPage)Application.Current.MainPage;
            Na(() => menu.FindByName<Button>(botao).SendClicked());
            return Mostrada<T>(botao);
        }

        /// <summary>
        /// The first element of that type in the page, as the screen would show it.
        /// </summary>
        public static T Achar<T>(Element raiz) where T : Element
        {
            foreach (var filho in ((IElementController)raiz).LogicalChildren)
            {
                if (filho is T achado)
                    return achado;
                if (Achar<T>(filho) is T neto)
                    return neto;
            }
            return null;
        }
    }

    [CollectionDefinition("app")]
    public class Colecao : ICollectionFixture<Ambiente>
    {
    }

    /// <summary>
    /// Each test starts from the fixture's data file.
    /// </summary>
    public abstract class TesteDoApp
    {
        protected readonly Ambiente ambiente;

        protected TesteDoApp(Ambiente ambiente)
        {
            this.ambiente = ambiente;
            ambiente.Restaurar();
        }
    }
}
