// Stand-in for Masa.Blazor (the UI library, not served here): the type SyveNo imports with "using static" (no members are used).
namespace BlazorComponent.Attributes;

public static class CustomEventArgs
{
}
