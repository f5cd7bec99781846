// Stands in for Xamarin.Forms.Platform.Android (Forms.Init): the platform services Xamarin.Forms
// needs without a device — runtime platform, the one UI thread, timers, named sizes, URI opening,
// system resources and the Application.Properties store — as Forms.Init sets them on Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrasaBex.Droid.Platform
{
    public static class FormsPlatform
    {
        /// <summary>
        /// Call on the UI thread before the Application is built.
        /// </summary>
        public static void Init(UiThread uiThread, string dataFolder, Size screenSize)
        {
            Device.PlatformServices = new HeadlessPlatformServices(uiThread, dataFolder);
            Device.Info = new HeadlessDeviceInfo(screenSize);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            PropertiesDeserializer.FilePath = Path.Combine(dataFolder, "PropertyStore.forms");
            DependencyService.Register<IDeserializer, PropertiesDeserializer>();
        }
    }

    public class HeadlessPlatformServices : IPlatformServices
    {
        private readonly UiThread uiThread;
        private readonly string dataFolder;

        public HeadlessPlatformServices(UiThread uiThread, string dataFolder)
        {
            this.uiThread = uiThread;
            this.dataFolder = dataFolder;
        }

        public bool IsInvokeRequired => !uiThread.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => uiThread.Enqueue(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return string.Concat(bytes.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Android's text size in sp for Default and Small, the only named sizes the app's views use.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                return new MemoryStream(await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false));
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(dataFolder, "IsolatedStorage"));

        /// <summary>
        /// Android hands the URI to the app that handles it (the browser for web links).
        /// </summary>
        public void OpenUriAction(Uri uri) => DeviceOutput.Print("opens " + uri);

        /// <summary>
        /// Like Android's Handler.PostDelayed: the callback runs on the UI thread after the
        /// interval, again and again while it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => uiThread.Enqueue(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }), null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => DeviceOutput.Print("the app quits");

        /// <summary>
        /// Nothing is drawn, so views have no native size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(-1, -1));
        }
    }

    /// <summary>
    /// The system animation switch off (Android's "Remove animations"): Forms animations jump to
    /// their end at once, as they do on a device with animations disabled.
    /// </summary>
    public class HeadlessTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    public class HeadlessDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        private const double Density = 2.75;
        private readonly Size screenSize;

        public HeadlessDeviceInfo(Size screenSize)
        {
            this.screenSize = screenSize;
        }

        public override Size PixelScreenSize => new Size(screenSize.Width * Density, screenSize.Height * Density);

        public override Size ScaledScreenSize => screenSize;

        public override double ScalingFactor => Density;
    }

    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Keeps Application.Properties in one file, written with the DataContractSerializer as
    /// Forms' Android deserializer does, so values come back with the types they were saved with.
    /// </summary>
    public class PropertiesDeserializer : IDeserializer
    {
        private static readonly object gate = new object();

        public static string FilePath { get; set; }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (gate)
            {
                if (!File.Exists(FilePath))
                {
                    return Task.FromResult<IDictionary<string, object>>(null);
                }

                try
                {
                    using (var stream = File.OpenRead(FilePath))
                    {
                        var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                        return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Could not read the application properties: " + ex.Message);
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (gate)
            {
                var temporary = FilePath + ".tmp";
                using (var stream = File.Create(temporary))
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                    serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                }

                File.Move(temporary, FilePath, true);
                return Task.CompletedTask;
            }
        }
    }

    /// <summary>
    /// The app's private storage folder, as Forms' IIsolatedStorageFile sees it.
    /// </summary>
    public class FolderStorage : IIsolatedStorageFile
    {
        private readonly string root;

        public FolderStorage(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        private string Full(string path) => Path.Combine(root, path);
    }
}
