// Stand-in for CommunityToolkit.Maui (not served here): UseMauiCommunityToolkit() and Toast.Make(..).Show().
// A toast's text reaches the user through Toast.Shown (the host shows it) and is written to the log.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long,
    }

    public interface IToast
    {
        string Text { get; }

        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        /// <summary>Where a shown toast goes; the host shows it to the user.</summary>
        public static event Action<string>? Shown;

        public string Text { get; init; } = "";

        public ToastDuration Duration { get; init; }

        public double TextSize { get; init; } = 14;

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
            => new Toast { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine($"Toast: {Text}");
            Shown?.Invoke(Text);
            return Task.CompletedTask;
        }
    }
}
