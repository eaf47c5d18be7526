// Stand-in for the Xamarin.Forms Android platform, which is not served here: a main thread with its
// SynchronizationContext, timers, named sizes and the platform "Android", enough for the app's pages
// and view models to run without a screen.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace EvraRix.Host
{
    public static class Plataforma
    {
        public static ThreadPrincipal Principal { get; private set; }

        /// <summary>
        /// Sets Device's platform services and the device's services, once per process.
        /// </summary>
        public static void Iniciar()
        {
            if (Principal != null)
                return;
            Principal = new ThreadPrincipal();
            Device.PlatformServices = new Servicos();
            Device.Info = new Dispositivo();
            DependencyService.Register<ISystemResourcesProvider, RecursosDoSistema>();
            DependencyService.Register<IOpenApp, Aparelho>();
        }

        /// <summary>
        /// Runs the function on the main thread and waits for its result.
        /// </summary>
        public static T NaThreadPrincipal<T>(Func<T> funcao)
        {
            if (Principal.EhAtual)
                return funcao();
            var resultado = new TaskCompletionSource<T>();
            Principal.Post(_ =>
            {
                try { resultado.SetResult(funcao()); }
                catch (Exception ex) { resultado.SetException(ex); }
            }, null);
            return resultado.Task.GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// The UI thread: a queue that one thread pumps, with this context set on it so that awaits and
    /// FromCurrentSynchronizationContext come back to it.
    /// </summary>
    public class ThreadPrincipal : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> fila = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;

        public ThreadPrincipal()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var (acao, estado) in fila.GetConsumingEnumerable())
                {
                    // Exceptions from posted work are written to the error stream and the loop
                    // goes on, unlike Android, where an unhandled exception on the main thread
                    // ends the app.
                    try { acao(estado); }
                    catch (Exception ex) { Console.Error.WriteLine(ex); }
                }
            }) { IsBackground = true, Name = "principal" };
            thread.Start();
        }

        public bool EhAtual => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => fila.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            Plataforma.NaThreadPrincipal(() => { d(state); return true; });
        }
    }

    class Servicos : IPlatformServices
    {
        public bool IsInvokeRequired => !Plataforma.Principal.EhAtual;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always light here; on Android, Forms reads the theme from the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Plataforma.Principal.Post(_ => action(), null);

        public Ticker CreateTicker() => new Relogio();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 16,
            NamedSize.Large => 20,
            NamedSize.Title => 24,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new Armazenamento();

        /// <summary>
        /// Only printed here; on Android, Forms opens the address in an outside app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[navegador] {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        /// <summary>
        /// Every native view measures zero by zero here, whereas Android measures the real view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>
    /// Animation ticks, about sixty a second, on the main thread.
    /// </summary>
    class Relogio : Ticker
    {
        Timer timer;

        protected override void EnableTimer() => timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 0, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    /// <summary>
    /// The app's file store, where Forms caches downloaded images: a folder under the temp folder.
    /// </summary>
    class Armazenamento : IIsolatedStorageFile
    {
        static readonly string raiz = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "evrarix-host")).FullName;

        static string Caminho(string path) => Path.Combine(raiz, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Caminho(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Caminho(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Caminho(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Caminho(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Caminho(path), mode, access, share));
    }

    class Dispositivo : DeviceInfo
    {
        /// <summary>
        /// A fixed screen of 1080 by 1920 pixels at scale 3 is used here in place of the phone's
        /// real metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    class RecursosDoSistema : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
