// Stand-in for Masa.Blazor (the UI library, not served here): the small value types of its BlazorComponent namespace.
using System.Globalization;
using Masa.Blazor;

namespace BlazorComponent;

/// <summary>A value that is a string, an int or a double, as the components take for sizes and values.</summary>
public sealed class StringNumber : IEquatable<StringNumber>
{
    public object Value { get; }

    private StringNumber(object value) => Value = value;

    public bool IsNumber => Value is int or double;

    public static implicit operator StringNumber(int value) => new(value);
    public static implicit operator StringNumber(double value) => new(value);
    public static implicit operator StringNumber(string value) => value is null ? null! : new(value);

    public double? ToDouble() => Value switch
    {
        int i => i,
        double d => d,
        string s when double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) => d,
        _ => null
    };

    /// <summary>A CSS length: numbers get "px".</summary>
    public string ToUnit() => IsNumber ? ToString() + "px" : ToString();

    public override string ToString() => Convert.ToString(Value, CultureInfo.InvariantCulture) ?? "";

    public bool Equals(StringNumber? other) =>
        other is not null && (IsNumber && other.IsNumber ? ToDouble() == other.ToDouble() : ToString() == other.ToString());

    public override bool Equals(object? obj) => obj is StringNumber other && Equals(other);
    public override int GetHashCode() => ToString().GetHashCode();

    public static bool operator ==(StringNumber? a, StringNumber? b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(StringNumber? a, StringNumber? b) => !(a == b);
}

/// <summary>A number that casts to <see cref="StringNumber"/>.</summary>
public readonly struct Number
{
    private readonly double _value;
    public Number(double value) => _value = value;
    public static implicit operator Number(int value) => new(value);
    public static implicit operator Number(double value) => new(value);
    public static implicit operator StringNumber(Number n) => n._value % 1 == 0 ? (int)n._value : n._value;
    public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);
}

/// <summary>Either a flag or a text (a rule's error message, an icon name).</summary>
public sealed class StringBoolean
{
    public bool IsBool { get; }
    public bool Bool { get; }
    public string? String { get; }

    private StringBoolean(bool b) { IsBool = true; Bool = b; }
    private StringBoolean(string s) => String = s;

    public static implicit operator StringBoolean(bool value) => new(value);
    public static implicit operator StringBoolean(string value) => new(value);

    /// <summary>True when the value is <c>true</c>; a text counts as not-true.</summary>
    public bool IsTrue => IsBool && Bool;

    public override string ToString() => IsBool ? (Bool ? "true" : "false") : String ?? "";
}

/// <summary>An enum value or its name.</summary>
public sealed class StringEnum<TEnum> where TEnum : struct, Enum
{
    private readonly string _text;
    private StringEnum(string text) => _text = text;
    public static implicit operator StringEnum<TEnum>(TEnum value) => new(value.ToString());
    public static implicit operator StringEnum<TEnum>(string value) => new(value);
    public override string ToString() => _text.ToLowerInvariant();
}

public enum AlignTypes { Start, Center, End, Baseline, Stretch }

public enum JustifyTypes { Start, Center, End, SpaceBetween, SpaceAround }

public enum AlertTypes { None, Success, Info, Warning, Error }

/// <summary>What an activator slot spreads onto its element: the handler that opens the popup.</summary>
public class ActivatorProps
{
    public ActivatorProps(Dictionary<string, object> attrs) => Attrs = attrs;
    public Dictionary<string, object> Attrs { get; }
}

/// <summary>The state an item template receives.</summary>
public class ItemContext
{
    public ItemContext(bool active) => Active = active;
    public bool Active { get; }
}

/// <summary>What a form's child content receives.</summary>
public class FormContext
{
    private readonly MForm _form;
    internal FormContext(MForm form) => _form = form;
    public Microsoft.AspNetCore.Components.Forms.EditContext? EditContext => _form.EditContext;
    public bool Validate() => _form.Validate();
}

/// <summary>The language the components speak, with a fallback.</summary>
public class Locale
{
    public Locale(string current, string? fallback = null)
    {
        Current = current;
        Fallback = fallback;
    }

    public string Current { get; set; }
    public string? Fallback { get; set; }
}

/// <summary>Options of a number text field.</summary>
public class TextFieldNumberProperty
{
    public bool HideControl { get; set; }
}
