/*
 * Starts the app: Main gives the platform a factory for App, and OnLaunched puts a Frame in the
 * window and shows MainPage in it.
 */
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GIFPlayerSample
{
    // The application: shows MainPage in the window's root frame.
    public sealed partial class App : Application
    {
        protected override void OnLaunched(LaunchActivatedEventArgs e)
        {
            // A Frame already in the window is reused, and MainPage is navigated to only while
            // that frame is empty, so a second launch keeps the page already shown.
            Frame rootFrame = Window.Current.Content as Frame;
            if (rootFrame == null)
            {
                rootFrame = new Frame();
                Window.Current.Content = rootFrame;
            }
            if (rootFrame.Content == null)
            {
                rootFrame.Navigate(typeof(MainPage), e.Arguments);
            }
            Window.Current.Activate();
        }
    }

    public static class Program
    {
        static void Main(string[] args) => global::Windows.UI.Xaml.Application.Start((p) => new App());
    }
}
