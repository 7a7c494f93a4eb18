// Stand-in for Masa.Blazor (the UI library, not served here): options, theme, the MasaBlazor service and AddMasaBlazor.
using BlazorComponent;
using Microsoft.Extensions.DependencyInjection;

namespace Masa.Blazor;

public class MasaBlazorOptions
{
    internal Action<Theme>? ThemeSetup { get; private set; }

    public Locale? Locale { get; set; }

    /// <summary>Default parameters by component name, e.g. "PopupService.Snackbar".</summary>
    public IDictionary<string, IDictionary<string, object?>?>? Defaults { get; set; }

    public void ConfigureTheme(Action<Theme> configure) => ThemeSetup += configure;
}

/// <summary>The colours of one theme: named ones and the app's own (UserDefined).</summary>
public class ThemeOptions
{
    public string? Primary { get; set; }
    public string? Error { get; set; }
    public Dictionary<string, string> UserDefined { get; } = new();
}

public class Themes
{
    public ThemeOptions Light { get; } = new() { Primary = "#1976D2", Error = "#FF5252" };
    public ThemeOptions Dark { get; } = new() { Primary = "#2196F3", Error = "#FF5252" };
}

public class Theme
{
    public bool Dark { get; set; }
    public Themes Themes { get; } = new();

    /// <summary>CSS for the current theme: ".name" sets the background, ".name--text" the text colour.</summary>
    public string ToCss()
    {
        var t = Dark ? Themes.Dark : Themes.Light;
        var colors = new Dictionary<string, string?> { ["primary"] = t.Primary, ["error"] = t.Error };
        foreach (var (k, v) in t.UserDefined) colors[k] = v;
        return string.Concat(colors.Where(c => !string.IsNullOrEmpty(c.Value)).Select(c =>
            $".{c.Key}{{background-color:{c.Value}!important;border-color:{c.Value}!important}}.{c.Key}--text{{color:{c.Value}!important}}"));
    }
}

/// <summary>The app-wide state: the theme, which ToggleTheme switches between light and dark.</summary>
public class MasaBlazor
{
    public MasaBlazor(MasaBlazorOptions options)
    {
        options.ThemeSetup?.Invoke(Theme);
        Locale = options.Locale;
    }

    public Theme Theme { get; } = new();
    public Locale? Locale { get; }

    public event Action? OnThemeChange;

    public void ToggleTheme()
    {
        Theme.Dark = !Theme.Dark;
        OnThemeChange?.Invoke();
    }
}

/// <summary>Named colours (none are needed by the app yet).</summary>
public static class Colors
{
}

/// <summary>The dialog service SyveNo names in a using alias (it calls nothing on it).</summary>
public interface IDialogService
{
}

public static class MasaBlazorServiceCollectionExtensions
{
    /// <summary>Registers the options, the MasaBlazor service and the popup service.</summary>
    public static IServiceCollection AddMasaBlazor(this IServiceCollection services, Action<MasaBlazorOptions>? configure = null)
    {
        var options = new MasaBlazorOptions();
        configure?.Invoke(options);
        services.AddSingleton(options);
        services.AddScoped<MasaBlazor>();
        services.AddScoped<IPopupService, PopupService>();
        return services;
    }
}
