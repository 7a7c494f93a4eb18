// Stand-in for Masa.Blazor (the UI library, not served here): the form, the text field and the date picker.
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq.Expressions;
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor;

/// <summary>A field that an enclosing MForm validates.</summary>
internal interface IFormField
{
    bool Validate();
}

/// <summary>
/// A form. Its fields register with it; Validate() runs their Rules and, with EnableValidation,
/// the data annotations of Model (also shown by ValidationMessage through the cascaded
/// EditContext), reports the result through ValueChanged and answers it. Submitting calls
/// OnValidSubmit or OnInvalidSubmit.
/// </summary>
public class MForm : MBase
{
    [Parameter] public object? Model { get; set; }
    [Parameter] public bool EnableValidation { get; set; }
    [Parameter] public EventCallback OnValidSubmit { get; set; }
    [Parameter] public EventCallback OnInvalidSubmit { get; set; }
    [Parameter] public bool Value { get; set; }
    [Parameter] public EventCallback<bool> ValueChanged { get; set; }
    [Parameter] public RenderFragment<FormContext>? ChildContent { get; set; }

    private readonly List<IFormField> _fields = new();
    private ValidationMessageStore? _store;

    public EditContext? EditContext { get; private set; }

    internal void Register(IFormField field) => _fields.Add(field);
    internal void Unregister(IFormField field) => _fields.Remove(field);

    protected override void OnParametersSet()
    {
        if (Model != null && !ReferenceEquals(EditContext?.Model, Model))
        {
            EditContext = new EditContext(Model);
            _store = new ValidationMessageStore(EditContext);
        }
    }

    /// <summary>
    /// This stub has no Reset or ResetValidation, unlike the library's form, so field errors and
    /// the store's messages change only when Validate runs again.
    /// </summary>
    public bool Validate()
    {
        var valid = true;
        foreach (var field in _fields.ToList()) valid &= field.Validate();
        _store?.Clear();
        if (EnableValidation && Model != null && EditContext != null)
        {
            var results = new List<ValidationResult>();
            if (!Validator.TryValidateObject(Model, new ValidationContext(Model), results, true))
            {
                valid = false;
                foreach (var r in results)
                    foreach (var member in r.MemberNames.DefaultIfEmpty(""))
                        _store!.Add(EditContext.Field(member), r.ErrorMessage ?? "");
            }
            EditContext.NotifyValidationStateChanged();
        }
        if (valid != Value) _ = ValueChanged.InvokeAsync(valid);
        return valid;
    }

    public async Task SubmitAsync()
    {
        if (Validate()) await OnValidSubmit.InvokeAsync();
        else await OnInvalidSubmit.InvokeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        OpenRoot(b, "form", "m-form");
        b.AddAttribute(10, "onsubmit", EventCallback.Factory.Create(this, SubmitAsync));
        b.OpenComponent<CascadingValue<MForm>>(11);
        b.AddComponentParameter(12, "Value", this);
        b.AddComponentParameter(13, "IsFixed", true);
        b.AddComponentParameter(14, "ChildContent", (RenderFragment)(inner =>
        {
            if (EditContext != null)
            {
                inner.OpenComponent<CascadingValue<EditContext>>(0);
                inner.AddComponentParameter(1, "Value", EditContext);
                inner.AddComponentParameter(2, "IsFixed", false);
                inner.AddComponentParameter(3, "ChildContent", ChildContent?.Invoke(new FormContext(this)));
                inner.CloseComponent();
            }
            else inner.AddContent(4, ChildContent?.Invoke(new FormContext(this)));
        }));
        b.CloseComponent();
        b.CloseElement();
    }
}

/// <summary>
/// A labelled input bound to Value. Typing (input or change) raises ValueChanged and OnInput and
/// validates the field: its Rules, and inside an MForm with EnableValidation the data annotations
/// of the property ValueExpression names. Errors show under the input unless HideDetails is true.
/// </summary>
public class MTextField<TValue> : MBase, IFormField, IDisposable
{
    [CascadingParameter] public MForm? Form { get; set; }

    [Parameter] public TValue? Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
    [Parameter] public EventCallback<TValue> OnInput { get; set; }
    [Parameter] public EventCallback OnEnter { get; set; }
    [Parameter] public IEnumerable<Func<TValue, StringBoolean>>? Rules { get; set; }
    [Parameter] public string? Label { get; set; }
    [Parameter] public string? Placeholder { get; set; }
    [Parameter] public string? Hint { get; set; }
    [Parameter] public bool PersistentHint { get; set; }
    [Parameter] public bool PersistentPlaceholder { get; set; }
    [Parameter] public string Type { get; set; } = "text";
    /// <summary>
    /// NumberProps is never read here, so the bounds and step it sets in the library never reach
    /// the input.
    /// </summary>
    [Parameter] public Action<TextFieldNumberProperty>? NumberProps { get; set; }
    [Parameter] public string? AppendIcon { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnAppendClick { get; set; }
    [Parameter] public RenderFragment? AppendContent { get; set; }
    [Parameter] public RenderFragment? AppendOuterContent { get; set; }
    [Parameter] public string? BackgroundColor { get; set; }
    [Parameter] public bool Clearable { get; set; }
    [Parameter] public bool Dense { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public bool Filled { get; set; }
    [Parameter] public bool Outlined { get; set; }
    [Parameter] public bool Rounded { get; set; }
    [Parameter] public bool Solo { get; set; }
    [Parameter] public StringBoolean? HideDetails { get; set; }
    /// <summary>Accepted for the callers that pass one; the field draws its own content.</summary>
    [Parameter] public RenderFragment? ChildContent { get; set; }

    private string? _text;
    private TValue? _lastValue;
    private bool _initialized;
    private List<string> _messages = new();

    public ElementReference InputElement { get; private set; }

    protected override void OnInitialized() => Form?.Register(this);

    protected override void OnParametersSet()
    {
        if (!_initialized || !EqualityComparer<TValue>.Default.Equals(Value, _lastValue))
        {
            _initialized = true;
            _lastValue = Value;
            _text = Format(Value);
        }
    }

    private static string? Format(TValue? value) =>
        value is null ? null : Convert.ToString(BindConverter.FormatValue(value, CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);

    private async Task SetTextAsync(string? text, bool fromInput)
    {
        if (text == _text && !fromInput) return;
        var changed = text != _text;
        _text = text;
        TValue? value = default;
        if (typeof(TValue) == typeof(string)) value = (TValue?)(object?)text;
        else if (!string.IsNullOrEmpty(text) && !BindConverter.TryConvertTo(text, CultureInfo.CurrentCulture, out value)) return;
        if (changed)
        {
            _lastValue = value;
            Validate(value);
            await ValueChanged.InvokeAsync(value!);
        }
        if (fromInput) await OnInput.InvokeAsync(value!);
    }

    public bool Validate() => Validate(Value);

    private bool Validate(TValue? value)
    {
        var messages = new List<string>();
        foreach (var rule in Rules ?? Enumerable.Empty<Func<TValue, StringBoolean>>())
        {
            var r = rule(value!);
            if (!r.IsTrue) messages.Add(r.String ?? "");
        }
        if (Form?.EnableValidation == true && ValueExpression != null)
        {
            var field = FieldIdentifier.Create(ValueExpression);
            var results = new List<ValidationResult>();
            try
            {
                Validator.TryValidateProperty(value, new ValidationContext(field.Model) { MemberName = field.FieldName }, results);
            }
            catch (ArgumentException)
            {
                // Not a property (e.g. a field): nothing to check.
            }
            messages.AddRange(results.Select(r => r.ErrorMessage ?? ""));
        }
        _messages = messages;
        StateHasChanged();
        return messages.Count == 0;
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        var hasError = _messages.Count > 0;
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", Css.Join("m-input m-text-field", Css.If(Dense, "m-input--dense"), Css.If(Outlined, "m-text-field--outlined"),
            Css.If(Filled, "m-text-field--filled"), Css.If(Solo, "m-text-field--solo"), Css.If(Rounded, "m-text-field--rounded"),
            Css.If(hasError, "m-input--has-state error--text"), Css.If(Disabled, "m-input--is-disabled"), Class));
        var style = Css.Style(Css.Background(BackgroundColor).Style, Style);
        if (style != null) b.AddAttribute(2, "style", style);
        if (Label != null)
        {
            b.OpenElement(3, "label");
            b.AddAttribute(4, "class", "m-label");
            b.AddContent(5, Label);
            b.CloseElement();
        }
        b.OpenElement(6, "input");
        b.AddMultipleAttributes(7, Attributes);
        b.AddAttribute(8, "type", Type);
        b.AddAttribute(9, "value", _text);
        b.AddAttribute(10, "placeholder", Placeholder);
        b.AddAttribute(11, "disabled", Disabled);
        b.AddAttribute(12, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetTextAsync(e.Value?.ToString(), true)));
        b.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetTextAsync(e.Value?.ToString(), false)));
        if (OnEnter.HasDelegate)
            b.AddAttribute(14, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => e.Key == "Enter" ? OnEnter.InvokeAsync() : Task.CompletedTask));
        b.AddElementReferenceCapture(15, r => InputElement = r);
        b.CloseElement();
        if (Clearable && !string.IsNullOrEmpty(_text))
        {
            b.OpenElement(16, "button");
            b.AddAttribute(17, "type", "button");
            b.AddAttribute(18, "class", "m-input__clear");
            b.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetTextAsync(null, false)));
            b.AddContent(20, "×");
            b.CloseElement();
        }
        if (AppendIcon != null)
        {
            b.OpenElement(21, "i");
            b.AddAttribute(22, "class", "m-icon mdi m-input__append " + AppendIcon);
            b.AddAttribute(23, "onclick", OnAppendClick);
            b.CloseElement();
        }
        b.AddContent(24, AppendContent);
        b.AddContent(30, AppendOuterContent);
        // The hint shows at all times, with or without focus, because PersistentHint is never
        // read; the library shows it only while the field is focused unless PersistentHint is
        // true.
        var details = hasError ? _messages : Hint != null ? new List<string> { Hint } : null;
        if (details != null && HideDetails?.IsTrue != true)
        {
            b.OpenElement(25, "div");
            b.AddAttribute(26, "class", "m-messages");
            foreach (var m in details)
            {
                b.OpenElement(27, "div");
                b.AddAttribute(28, "class", "m-messages__message");
                b.AddContent(29, m);
                b.CloseElement();
            }
            b.CloseElement();
        }
        b.CloseElement();
    }

    public void Dispose() => Form?.Unregister(this);
}

/// <summary>
/// A date picker over an input of type date: TValue DateOnly or DateOnly? picks one date; with a
/// List&lt;DateOnly&gt; (Multiple) each pick adds the date, or removes it when already picked.
/// ChildContent is the actions row.
/// </summary>
public class MDatePicker<TValue> : MBase
{
    [Parameter] public TValue? Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public DateOnly? Min { get; set; }
    [Parameter] public DateOnly? Max { get; set; }
    [Parameter] public bool Multiple { get; set; }
    /// <summary>
    /// Scrollable is never read in this stub, while the library uses it to change the month with
    /// the mouse wheel.
    /// </summary>
    [Parameter] public bool Scrollable { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    private TValue? _value, _lastValue;
    private bool _initialized;

    protected override void OnParametersSet()
    {
        if (!_initialized || !EqualityComparer<TValue>.Default.Equals(Value, _lastValue))
        {
            _initialized = true;
            _value = _lastValue = Value;
        }
    }

    private static string Iso(DateOnly d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    private async Task PickAsync(string? text)
    {
        if (!DateOnly.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)) return;
        if (date < Min || date > Max) return;
        object value = date;
        if (_value is List<DateOnly> || typeof(TValue) == typeof(List<DateOnly>))
        {
            var list = new List<DateOnly>((_value as List<DateOnly>) ?? new());
            if (!list.Remove(date)) list.Add(date);
            list.Sort();
            value = list;
        }
        _value = (TValue)value;
        await ValueChanged.InvokeAsync(_value);
    }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        var dates = _value switch
        {
            List<DateOnly> l => l,
            DateOnly d => new List<DateOnly> { d },
            _ => new List<DateOnly>()
        };
        OpenRoot(b, "div", "m-picker m-date-picker");
        b.OpenElement(10, "input");
        b.AddAttribute(11, "type", "date");
        b.AddAttribute(12, "class", "m-date-picker__input");
        if (Min != null) b.AddAttribute(13, "min", Iso(Min.Value));
        if (Max != null) b.AddAttribute(14, "max", Iso(Max.Value));
        if (_value is DateOnly one) b.AddAttribute(15, "value", Iso(one));
        b.AddAttribute(16, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => PickAsync(e.Value?.ToString())));
        b.CloseElement();
        b.OpenElement(17, "ul");
        b.AddAttribute(18, "class", "m-date-picker__dates");
        foreach (var d in dates)
        {
            b.OpenElement(19, "li");
            b.AddAttribute(20, "class", "m-date-picker__date m-date-picker__date--active");
            if (Multiple) b.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickAsync(Iso(d))));
            b.AddContent(22, Iso(d));
            b.CloseElement();
        }
        b.CloseElement();
        if (ChildContent != null)
        {
            b.OpenElement(23, "div");
            b.AddAttribute(24, "class", "m-picker__actions");
            b.AddContent(25, ChildContent);
            b.CloseElement();
        }
        b.CloseElement();
    }
}
