/*
 * Page hosting the Blazor web view. On iOS it keeps content inside the safe area. It subscribes
 * three web view events whose handlers do nothing, so default behaviour stays in effect.
 */
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace SyveNo
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            On<iOS>().SetUseSafeArea(true);
            InitializeComponent();
            blazorWebView.BlazorWebViewInitialized += BlazorWebViewInitialized;
            blazorWebView.BlazorWebViewInitializing += BlazorWebViewInitializing;
            blazorWebView.UrlLoading += BlazorUrlLoading;
        }

        /// <summary>
        /// Empty handler, so URL loading keeps the web view's default handling.
        /// </summary>
        void BlazorUrlLoading(object? sender, UrlLoadingEventArgs e)
        {
        }

        void BlazorWebViewInitialized(object? sender, BlazorWebViewInitializedEventArgs e)
        {
        }

        void BlazorWebViewInitializing(object? sender, BlazorWebViewInitializingEventArgs e)
        {
        }

    }
}
