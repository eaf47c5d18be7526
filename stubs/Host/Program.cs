// Stand-in for MainActivity on the phone: opens the app on the local database, solrizo.db3 in the
// user's folder or the path given as argument, and prints the page shown.
using System;
using EvraRix.Droid;
using Xamarin.Forms;

namespace EvraRix.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Plataforma.Iniciar();
            var caminho = args.Length > 0 ? args[0] : FileAccessHelper.GetLocalFilePath("solrizo.db3");
            var pagina = Plataforma.NaThreadPrincipal(() =>
                new App(caminho, DependencyService.Get<IOpenApp>().DeviceToken()).MainPage.GetType().Name);
            Console.WriteLine($"Página mostrada: {pagina}");
        }
    }
}
