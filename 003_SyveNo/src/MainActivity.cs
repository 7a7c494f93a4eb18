/*
 * Launcher activity that hosts the MAUI app. Before the base OnCreate runs, it makes the keyboard
 * resize the window instead of panning it, and it makes the status bar transparent.
 */
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Microsoft.Maui.Controls.PlatformConfiguration;
using AndPlat = Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace SyveNo;

/// <summary>
/// The listed configuration changes are handled in place, so rotation, resizing or a theme switch
/// don't recreate the activity and reload the web view.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    protected  override void OnCreate(Bundle? savedInstanceState)
    {
        Microsoft.Maui.Controls.Application? app=Microsoft.Maui.Controls.Application.Current;
        //解决依存焦点调起键盘是输入框离开顶部
        app?.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(AndPlat.WindowSoftInputModeAdjust.Resize);
        Window?.SetStatusBarColor(Android.Graphics.Color.Transparent);//状态栏透明
        base.OnCreate(savedInstanceState);
    }
}
