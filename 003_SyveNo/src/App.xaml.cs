/*
 * Starts the MAUI app by loading its XAML resources, then opens one window titled SyveNo that
 * shows MainPage.
 */
namespace SyveNo
{
    public partial class App : Microsoft.Maui.Controls.Application
    {
        public App()
        {
            InitializeComponent();
        }

        protected override Window CreateWindow(IActivationState? activationState)
        {
            return new Window(new MainPage()) { Title = "SyveNo" };
        }
    }
}
