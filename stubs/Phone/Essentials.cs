// Stands in for the phone's side of MAUI Essentials: what the device answers when the app asks for preferences,
// secure storage, files, the network, the screen, the device and app, its position and photos, and for opening
// addresses and dialling.
// Stored values live in files under the phone's data folder; what would leave the app is printed.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Phone;

static class Essentials
{
    // Hands each implementation to its Essentials class through the class's internal setter.
    public static void Install(string dataFolder)
    {
        Set(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(dataFolder, "preferences.json")));
        Set(typeof(SecureStorage), "SetDefault", new FileSecureStorage(Path.Combine(dataFolder, "securestorage.json")));
        Set(typeof(FileSystem), "SetCurrent", new FolderFileSystem(dataFolder));
        Set(typeof(Connectivity), "SetCurrent", new PhoneConnectivity());
        Set(typeof(Launcher), "SetDefault", new PrintingLauncher());
        Set(typeof(Browser), "SetDefault", new PrintingBrowser());
        Set(typeof(PhoneDialer), "SetDefault", new PrintingDialer());
        Set(typeof(HapticFeedback), "SetDefault", new SilentHapticFeedback());
        Set(typeof(Geolocation), "SetDefault", new PhoneGeolocation());
        Set(typeof(MediaPicker), "SetDefault", new NoCameraMediaPicker(Path.Combine(dataFolder, "Pictures")));
        Set(typeof(DeviceDisplay), "SetCurrent", new PhoneDisplay());
        Set(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
        Set(typeof(AppInfo), "SetCurrent", new PhoneAppInfo());
    }

    static void Set(Type essential, string setter, object implementation) =>
        essential.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [implementation]);

    // A file the phone hands to the app. Essentials' portable build leaves opening it to the platform (an internal
    // virtual method), so the phone makes, at run time, a FileResult whose platform part reads the file.
    static readonly Type PhoneFile = MakePhoneFile();

    static Type MakePhoneFile()
    {
        var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PhoneFiles"), AssemblyBuilderAccess.Run);
        assembly.SetCustomAttribute(new CustomAttributeBuilder(typeof(IgnoresAccessChecksToAttribute).GetConstructor([typeof(string)])!, [typeof(FileBase).Assembly.GetName().Name]));
        var type = assembly.DefineDynamicModule("PhoneFiles").DefineType("PhoneFile", TypeAttributes.Public, typeof(FileResult));
        var constructor = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, [typeof(string)]).GetILGenerator();
        constructor.Emit(OpCodes.Ldarg_0);
        constructor.Emit(OpCodes.Ldarg_1);
        constructor.Emit(OpCodes.Call, typeof(FileResult).GetConstructor([typeof(string)])!);
        constructor.Emit(OpCodes.Ret);
        var open = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic)!;
        var read = type.DefineMethod(open.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig, open.ReturnType, []).GetILGenerator();
        read.Emit(OpCodes.Ldarg_0);
        read.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath))!.GetMethod!);
        read.Emit(OpCodes.Call, typeof(File).GetMethod(nameof(File.OpenRead))!);
        read.Emit(OpCodes.Call, typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(typeof(Stream)));
        read.Emit(OpCodes.Ret);
        return type.CreateType();
    }

    // A JSON file of string values, rewritten on every change.
    class FileStore(string file)
    {
        readonly Dictionary<string, string> values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : [];

        public string Get(string key)
        {
            lock (values)
                return values.GetValueOrDefault(key);
        }

        public bool Contains(string key)
        {
            lock (values)
                return values.ContainsKey(key);
        }

        public void Set(string key, string value) => Change(() => values[key] = value);

        public bool Remove(string key)
        {
            var removed = false;
            Change(() => removed = values.Remove(key));
            return removed;
        }

        public void Clear(string prefix) => Change(() =>
        {
            foreach (var key in values.Keys.Where(key => key.StartsWith(prefix)).ToList())
                values.Remove(key);
        });

        void Change(Action change)
        {
            lock (values)
            {
                change();
                File.WriteAllText(file, JsonSerializer.Serialize(values));
            }
        }
    }

    class FilePreferences(string file) : IPreferences
    {
        readonly FileStore store = new(file);

        static string Key(string key, string sharedName) => $"{sharedName}/{key}";

        public bool ContainsKey(string key, string sharedName = null) => store.Contains(Key(key, sharedName));

        public void Remove(string key, string sharedName = null) => store.Remove(Key(key, sharedName));

        public void Clear(string sharedName = null) => store.Clear($"{sharedName}/");

        public void Set<T>(string key, T value, string sharedName = null)
        {
            if (value == null)
                store.Remove(Key(key, sharedName));
            else
                store.Set(Key(key, sharedName), value switch
                {
                    DateTime date => date.ToString("O"),
                    DateTimeOffset date => date.ToString("O"),
                    _ => Convert.ToString(value, CultureInfo.InvariantCulture)
                });
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            var value = store.Get(Key(key, sharedName));
            if (value == null)
                return defaultValue;
            if (typeof(T) == typeof(DateTime))
                return (T)(object)DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }
    }

    class FileSecureStorage(string file) : ISecureStorage
    {
        readonly FileStore store = new(file);

        public Task<string> GetAsync(string key) => Task.FromResult(store.Get(key));

        /// <summary>
        /// A null value or blank key is stored as given, whereas MAUI's SecureStorage throws
        /// ArgumentNullException for either.
        /// </summary>
        public Task SetAsync(string key, string value)
        {
            store.Set(key, value);
            return Task.CompletedTask;
        }

        public bool Remove(string key) => store.Remove(key);

        public void RemoveAll() => store.Clear("");
    }

    class FolderFileSystem(string dataFolder) : IFileSystem
    {
        public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName;

        public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataFolder, "files")).FullName;

        // The app package holds no raw assets.
        public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);

        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
    }

    /// <summary>
    /// Always reports Wi-Fi with internet and drops ConnectivityChanged handlers, where MAUI
    /// reports the device's real network and raises the event when it changes.
    /// </summary>
    class PhoneConnectivity : IConnectivity
    {
        public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];

        public NetworkAccess NetworkAccess => NetworkAccess.Internet;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    // Every address has an app that opens it (the BankID app among them); the phone prints what it opens.
    class PrintingLauncher : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri) => Print($"[launcher] opens {uri}");

        public Task<bool> OpenAsync(OpenFileRequest request) => Print($"[launcher] opens the file {request.File.FullPath}");

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    class PrintingBrowser : IBrowser
    {
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Print($"[browser] opens {uri}");
    }

    class PrintingDialer : IPhoneDialer
    {
        public bool IsSupported => true;

        /// <summary>
        /// Prints any number, even null or empty, where MAUI's PhoneDialer throws
        /// ArgumentNullException for a blank number.
        /// </summary>
        public void Open(string number) => Print($"[phone] calls {number}");
    }

    class SilentHapticFeedback : IHapticFeedback
    {
        public bool IsSupported => true;

        /// <summary>
        /// Claims support but does nothing, whereas MAUI vibrates the device with the requested
        /// feedback type.
        /// </summary>
        public void Perform(HapticFeedbackType type = HapticFeedbackType.Click)
        {
        }
    }

    // The phone stands in central Skellefteå.
    class PhoneGeolocation : IGeolocation
    {
        static readonly Location Here = new(64.7507, 20.9528);

        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Here);

        /// <summary>
        /// Accuracy, timeout and the cancellation token are ignored and the fixed location returns
        /// at once, where MAUI waits for a fix and honours cancellation.
        /// </summary>
        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Here);

        public bool IsListeningForeground => false;

        public bool IsEnabled => true;

        /// <summary>
        /// Foreground listening never starts and LocationChanged is never raised, so code that
        /// tracks movement gets no updates here.
        /// </summary>
        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);

        public void StopListeningForeground()
        {
        }

        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }

        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }
    }

    // The phone has no camera; its gallery holds one photo (a small blank picture), which picking a photo hands over.
    class NoCameraMediaPicker(string gallery) : IMediaPicker
    {
        public bool IsCaptureSupported => false;

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            var photo = Path.Combine(Directory.CreateDirectory(gallery).FullName, "photo.png");
            if (!File.Exists(photo))
                File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/x8AAwMCAO+ip1sAAAAASUVORK5CYII="));
            return Task.FromResult((FileResult)Activator.CreateInstance(PhoneFile, photo));
        }

        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => throw new FeatureNotSupportedException("The phone has no camera.");

        /// <summary>
        /// No picker opens: asking for several photos gives an empty list and the video methods
        /// give no file, where MAUI shows the device's gallery.
        /// </summary>
        public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => Task.FromResult(new List<FileResult>());

        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);

        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => Task.FromResult(new List<FileResult>());

        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => throw new FeatureNotSupportedException("The phone has no camera.");
    }

    // A phone's portrait screen of 1080 x 2340 pixels at 2.75 pixels per point.
    class PhoneDisplay : IDeviceDisplay
    {
        /// <summary>
        /// Setting KeepScreenOn only stores the flag, while MAUI keeps the display awake when it is
        /// true. The display info never changes and its event is never raised.
        /// </summary>
        public bool KeepScreenOn { get; set; }

        public DisplayInfo MainDisplayInfo { get; } = new(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);

        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    class PhoneDeviceInfo : IDeviceInfo
    {
        public string Model => "Phone";

        public string Manufacturer => "Stand-in";

        public string Name => "Phone";

        public string VersionString => "14";

        public Version Version => new(14, 0);

        public DevicePlatform Platform => DevicePlatform.Android;

        public DeviceIdiom Idiom => DeviceIdiom.Phone;

        public DeviceType DeviceType => DeviceType.Virtual;
    }

    // The installed app: its name and version come from the app's assembly.
    class PhoneAppInfo : IAppInfo
    {
        /// <summary>
        /// The package name is the assembly's name, not a platform package id, and BuildString is
        /// the assembly version's revision rather than the platform build number.
        /// </summary>
        static readonly AssemblyName App = typeof(ObveDex.Maui.App).Assembly.GetName();

        public string PackageName => App.Name;

        public string Name => App.Name;

        public string VersionString => App.Version!.ToString(3);

        public Version Version => App.Version;

        public string BuildString => App.Version!.Revision.ToString(CultureInfo.InvariantCulture);

        public void ShowSettingsUI() => Print("[settings] opens the app's settings");

        /// <summary>
        /// Always light, where MAUI follows the device's theme setting.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;

        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    static Task<bool> Print(string line)
    {
        Console.WriteLine(line);
        return Task.FromResult(true);
    }
}
