namespace SyveNo.Libraries.JsInterops;

/// <summary>
/// Names of the script functions in wwwroot/index.html that the components call.
/// </summary>
public static class JsInteropConstants
{
    /// <summary>
    /// Takes the focus from an element, which closes the on-screen keyboard.
    /// </summary>
    public const string Blur = "blurElement";
}
