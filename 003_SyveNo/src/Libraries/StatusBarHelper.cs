namespace SyveNo.Libraries
{
    /// <summary>
    /// Sets the phone's status bar colour to match the page; other platforms have none to set.
    /// </summary>
    public static class StatusBarHelper
    {
        public static void SetPrimaryBar() => SetBar("#003a8f");

        public static void SetTransBar() => SetBar("#00000000");

        public static void SetGrayBar() => SetBar("#eeeeee");

        static void SetBar(string color)
        {
#if ANDROID
            Platform.CurrentActivity?.Window?.SetStatusBarColor(Android.Graphics.Color.ParseColor(color));
#endif
        }
    }
}
