/*
 * Plays the GIF from the page markup, and its button opens WebBrowserPage with the GIF's Source
 * path as the navigation parameter.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace GIFPlayerSample
{
    // The first page: plays a GIF and opens the web browser page.
    public sealed partial class MainPage : Page
    {
        private global::GIFPlayer.GIF Gif = null;

        public MainPage() => InitializeComponent();

        private void WebBrowser_Click(object sender, RoutedEventArgs e) => Frame.Navigate(typeof(WebBrowserPage), Gif.Source);

        /// <summary>
        /// Stops the frame timer when the page is left, so the frame on screen stays put.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e) => Gif.IsAnimating = false;

        private void InitializeComponent() => Application.LoadComponent(this, new Uri("ms-appx:///MainPage.xaml"));
    }
}
