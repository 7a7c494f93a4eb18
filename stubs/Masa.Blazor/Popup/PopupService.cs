// Stand-in for Masa.Blazor (the UI library, not served here): the popup service (toasts, confirm, progress) and its provider.
using BlazorComponent;
using Masa.Blazor.Presets;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor;

public interface IPopupService
{
    /// <summary>Shows a toast; completes once it is shown.</summary>
    Task ShowToast(string message, AlertTypes type = AlertTypes.None);

    /// <summary>Shows a confirm dialog; answers true for the ok button, false for cancel.</summary>
    Task<bool> ConfirmAsync(string title, string content, AlertTypes type = AlertTypes.None);

    Task<bool> ConfirmAsync(Action<ConfirmOptions> configure);

    void ShowProgressCircular();
    void HideProgressCircular();

    /// <summary>Shows the loading bar at the top of the page.</summary>
    void StartLoading();
    void StopLoading();
}

/// <summary>The state of the popups of one user; a <see cref="PopupProvider"/> shows it.</summary>
public class PopupService : IPopupService
{
    public sealed class Toast
    {
        internal Toast(string text, AlertTypes type) { Text = text; Type = type; }
        public string Text { get; }
        public AlertTypes Type { get; }
    }

    public sealed class ConfirmRequest
    {
        internal ConfirmRequest(ConfirmOptions options) => Options = options;
        public ConfirmOptions Options { get; }
        internal TaskCompletionSource<bool> Answer { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    private readonly MasaBlazorOptions _options;
    private readonly List<Toast> _toasts = new();
    private readonly List<ConfirmRequest> _confirms = new();
    internal readonly List<PopupProvider> Providers = new();

    public PopupService(MasaBlazorOptions? options = null) => _options = options ?? new MasaBlazorOptions();

    // Toasts also expire on timer threads, so the lists are only touched under their lock.
    public IReadOnlyList<Toast> Toasts { get { lock (_toasts) return _toasts.ToList(); } }
    public ConfirmRequest? CurrentConfirm { get { lock (_confirms) return _confirms.FirstOrDefault(); } }
    public bool ProgressCircularVisible { get; private set; }
    public bool LoadingVisible { get; private set; }

    /// <summary>Raised whenever what the popups show changes.</summary>
    public event Action? Changed;

    private void Notify() => Changed?.Invoke();

    /// <summary>The configured defaults of a popup part, e.g. "PopupService.Snackbar".</summary>
    public IDictionary<string, object?> Defaults(string name) =>
        _options.Defaults != null && _options.Defaults.TryGetValue(name, out var d) && d != null ? d : new Dictionary<string, object?>();

    public Task ShowToast(string message, AlertTypes type = AlertTypes.None)
    {
        var toast = new Toast(message, type);
        var defaults = Defaults("PopupService.Snackbar");
        lock (_toasts)
        {
            _toasts.Add(toast);
            if (defaults.TryGetValue(nameof(Snackbar.MaxCount), out var max) && max is int m && m > 0)
                while (_toasts.Count > m) _toasts.RemoveAt(0);
        }
        var timeout = defaults.TryGetValue(nameof(Snackbar.Timeout), out var t) && t is int ms ? ms : 3000;
        Notify();
        if (timeout > 0) _ = RemoveLaterAsync(toast, timeout);
        return Task.CompletedTask;
    }

    private async Task RemoveLaterAsync(Toast toast, int timeout)
    {
        await Task.Delay(timeout);
        CloseToast(toast);
    }

    public void CloseToast(Toast toast)
    {
        bool removed;
        lock (_toasts) removed = _toasts.Remove(toast);
        if (removed) Notify();
    }

    public Task<bool> ConfirmAsync(string title, string content, AlertTypes type = AlertTypes.None) =>
        ConfirmAsync(o =>
        {
            o.Title = title;
            o.Content = content;
            o.Type = type;
        });

    public Task<bool> ConfirmAsync(Action<ConfirmOptions> configure)
    {
        var options = new ConfirmOptions();
        foreach (var (key, value) in Defaults("PopupService.Confirm"))
            typeof(ConfirmOptions).GetProperty(key)?.SetValue(options, value);
        configure(options);
        var request = new ConfirmRequest(options);
        lock (_confirms) _confirms.Add(request);
        Notify();
        return request.Answer.Task;
    }

    /// <summary>Answers the confirm dialog (the provider's buttons call this).</summary>
    public void Answer(ConfirmRequest request, bool ok)
    {
        lock (_confirms)
            if (!_confirms.Remove(request)) return;
        Notify();
        request.Answer.TrySetResult(ok);
    }

    public void ShowProgressCircular() { ProgressCircularVisible = true; Notify(); }
    public void HideProgressCircular() { ProgressCircularVisible = false; Notify(); }
    public void StartLoading() { LoadingVisible = true; Notify(); }
    public void StopLoading() { LoadingVisible = false; Notify(); }
}

/// <summary>
/// Shows the popup service's toasts (".m-snack"), its confirm dialog (".m-confirm" with the
/// buttons "确定" and "取消" unless the options name others) and its progress overlay. MApp
/// holds one; when several are on the page only the first shows the popups.
/// </summary>
public class PopupProvider : ComponentBase, IDisposable
{
    [Inject] private IPopupService Service { get; set; } = default!;
    private PopupService? _svc;

    protected override void OnInitialized()
    {
        _svc = Service as PopupService;
        if (_svc == null) return;
        _svc.Providers.Add(this);
        _svc.Changed += OnChanged;
    }

    private void OnChanged() => _ = InvokeAsync(StateHasChanged);

    private static string? ButtonClass(Action<ModalButtonProps>? configure)
    {
        if (configure == null) return null;
        var props = new ModalButtonProps();
        configure(props);
        return props.Class;
    }

    private static void Button(RenderTreeBuilder b, string css, string text, EventCallback<MouseEventArgs> click)
    {
        b.OpenElement(0, "button");
        b.AddAttribute(1, "type", "button");
        b.AddAttribute(2, "class", css);
        b.AddAttribute(3, "onclick", click);
        b.AddContent(4, text);
        b.CloseElement();
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        if (_svc == null || _svc.Providers.FirstOrDefault() != this) return;
        var svc = _svc;
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "m-popup-provider");
        if (svc.Toasts.Count > 0)
        {
            b.OpenComponent<Snackbar>(2);
            b.AddMultipleAttributes(3, svc.Defaults("PopupService.Snackbar")!);
            b.AddComponentParameter(4, nameof(Snackbar.Items), svc.Toasts);
            b.AddComponentParameter(5, nameof(Snackbar.OnClose), EventCallback.Factory.Create<PopupService.Toast>(this, svc.CloseToast));
            b.CloseComponent();
        }
        if (svc.CurrentConfirm is { } request)
        {
            var o = request.Options;
            b.OpenElement(6, "div");
            b.AddAttribute(7, "class", "m-overlay m-confirm__overlay");
            b.CloseElement();
            b.OpenElement(8, "div");
            b.SetKey(request);
            b.AddAttribute(9, "class", Css.Join("m-confirm m-dialog m-dialog--active", o.Type == AlertTypes.None ? null : "m-confirm--" + o.Type.ToString().ToLowerInvariant()));
            b.AddAttribute(10, "role", "dialog");
            b.OpenElement(11, "div");
            b.AddAttribute(12, "class", "m-confirm__title");
            b.AddContent(13, o.Title);
            b.CloseElement();
            b.OpenElement(14, "div");
            b.AddAttribute(15, "class", "m-confirm__content");
            if (o.ContentContent != null) b.AddContent(16, o.ContentContent);
            else
            {
                var lines = (o.Content ?? "").Split(new[] { "<br/>", "<br />", "<br>" }, StringSplitOptions.None);
                for (var i = 0; i < lines.Length; i++)
                {
                    if (i > 0) b.AddMarkupContent(17, "<br>");
                    b.AddContent(18, lines[i]);
                }
            }
            b.CloseElement();
            b.OpenElement(19, "div");
            b.AddAttribute(20, "class", "m-confirm__actions");
            b.OpenRegion(21);
            Button(b, Css.Join("m-btn m-confirm__cancel", ButtonClass(o.CancelProps)), o.CancelText ?? "取消",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => svc.Answer(request, false)));
            b.CloseRegion();
            b.OpenRegion(22);
            Button(b, Css.Join("m-btn m-confirm__ok", ButtonClass(o.OkProps)), o.OkText ?? "确定",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => svc.Answer(request, true)));
            b.CloseRegion();
            b.CloseElement();
            b.CloseElement();
        }
        if (svc.ProgressCircularVisible)
        {
            b.OpenComponent<ProgressCircular>(23);
            b.AddMultipleAttributes(24, svc.Defaults("PopupService.ProgressCircular")!);
            b.CloseComponent();
        }
        if (svc.LoadingVisible)
        {
            b.OpenComponent<ProgressLinear>(25);
            b.AddMultipleAttributes(26, svc.Defaults("PopupService.ProgressLinear")!);
            b.CloseComponent();
        }
        b.CloseElement();
    }

    public void Dispose()
    {
        if (_svc == null) return;
        _svc.Changed -= OnChanged;
        _svc.Providers.Remove(this);
        // Another provider on the page takes over.
        foreach (var p in _svc.Providers) p.OnChanged();
    }
}
