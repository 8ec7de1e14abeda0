using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace MusicApp
{
    /// <summary>
    /// The start: one Frame in the window, opened on LoginPage, which forwards a saved sign-in to
    /// MainPage.
    /// </summary>
    sealed partial class App : Application
    {
        public App()
        {
            this.InitializeComponent();
        }

        protected override void OnLaunched(LaunchActivatedEventArgs e)
        {
            // A launch while the app is already running reuses its Frame and the page it shows.
            if (!(Window.Current.Content is Frame rootFrame))
            {
                rootFrame = new Frame();
                Window.Current.Content = rootFrame;
            }

            if (rootFrame.Content == null)
            {
                rootFrame.Navigate(typeof(LoginPage), e.Arguments);
            }

            Window.Current.Activate();
        }
    }
}
