// Stand-in for the phone's MAUI Essentials, which throw on plain net10.0: Preferences kept in a file, AppInfo,
// DeviceInfo, Clipboard and the phone dialer, installed as MAUI's defaults.
using System.Reflection;
using System.Text.Json;

namespace SyveNo.Host;

public static class Essentials
{
    public static void Install(string? preferencesFile = null)
    {
        preferencesFile ??= Environment.GetEnvironmentVariable("SYVENO_PREFERENCES")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".syveno", "preferences.json");
        // Values go to one JSON file, each stored as JSON text, not to the platform's store.
        // MAUI's Preferences throw for types outside their fixed set, while here any type JSON can
        // serialize is kept.
        SetDefault(typeof(Preferences), "SetDefault", new FilePreferences(preferencesFile));
        SetDefault(typeof(AppInfo), "SetCurrent", new HostAppInfo());
        SetDefault(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
        SetDefault(typeof(Clipboard), "SetDefault", new HostClipboard());
        SetDefault(typeof(PhoneDialer), "SetDefault", new HostPhoneDialer());
    }

    /// <summary>The app's singletons become one per browser session (the host serves many phones at once).</summary>
    public static ServiceDescriptor PerPhone(ServiceDescriptor service)
    {
        bool appOwn = service.ServiceType.Assembly == typeof(MauiProgram).Assembly
            || service.ServiceType.GenericTypeArguments.Any(t => t.Namespace?.StartsWith("Shares") == true);
        if (service.Lifetime != ServiceLifetime.Singleton || !appOwn || service.ImplementationInstance is not null)
            return service;
        return service.ImplementationFactory is not null
            ? new ServiceDescriptor(service.ServiceType, service.ImplementationFactory, ServiceLifetime.Scoped)
            : new ServiceDescriptor(service.ServiceType, service.ImplementationType!, ServiceLifetime.Scoped);
    }

    static void SetDefault(Type type, string method, object implementation)
        => type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [implementation]);
}

/// <summary>Preferences as a JSON file of keys and values, so that a sign-in survives a restart.</summary>
public class FilePreferences(string file) : IPreferences
{
    private readonly object _lock = new();

    private Dictionary<string, string> Read()
        => File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? [] : [];

    private void Write(Dictionary<string, string> values)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file))!);
        File.WriteAllText(file, JsonSerializer.Serialize(values));
    }

    private static string Key(string key, string? sharedName) => sharedName is null ? key : sharedName + "/" + key;

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (_lock) return Read().ContainsKey(Key(key, sharedName));
    }

    public void Remove(string key, string? sharedName = null)
    {
        lock (_lock)
        {
            var values = Read();
            if (values.Remove(Key(key, sharedName)))
                Write(values);
        }
    }

    public void Clear(string? sharedName = null)
    {
        lock (_lock) Write(sharedName is null ? [] : Read().Where(p => !p.Key.StartsWith(sharedName + "/")).ToDictionary());
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (_lock)
        {
            var values = Read();
            if (value is null)
                values.Remove(Key(key, sharedName));
            else
                values[Key(key, sharedName)] = JsonSerializer.Serialize(value);
            Write(values);
        }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (_lock)
            return Read().TryGetValue(Key(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json)! : defaultValue;
    }
}

public class HostAppInfo : IAppInfo
{
    private static readonly Assembly s_app = typeof(MauiProgram).Assembly;

    public string PackageName => "com.example.mobileapp";
    public string Name => "SyveNo";
    public Version Version => s_app.GetName().Version ?? new Version(1, 0);
    public string VersionString => Version.ToString(2);
    public string BuildString => Version.Build.ToString();
    /// <summary>
    /// Does nothing here, whereas MAUI opens the app's page in the system settings.
    /// </summary>
    public void ShowSettingsUI() { }
    /// <summary>
    /// Always Light here, whereas MAUI reports the theme the system asks for.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

public class HostDeviceInfo : IDeviceInfo
{
    public string Model => "Host";
    public string Manufacturer => "SyveNo";
    public string Name => Environment.MachineName;
    public string VersionString => Environment.OSVersion.VersionString;
    public Version Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => DevicePlatform.Unknown;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

public class HostClipboard : IClipboard
{
    /// <summary>
    /// Text lives in this object's memory, not the system clipboard. Install sets one instance,
    /// which every session shares.
    /// </summary>
    private string? _text;

    public bool HasText => !string.IsNullOrEmpty(_text);

    public event EventHandler<EventArgs>? ClipboardContentChanged;

    public Task SetTextAsync(string? text)
    {
        _text = text;
        ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    public Task<string?> GetTextAsync() => Task.FromResult(_text);
}

public class HostPhoneDialer : IPhoneDialer
{
    public bool IsSupported => true;

    /// <summary>
    /// Only writes the number to the console, whereas MAUI opens the phone's dialer.
    /// </summary>
    public void Open(string number) => Console.WriteLine($"拨打电话: {number}");
}
