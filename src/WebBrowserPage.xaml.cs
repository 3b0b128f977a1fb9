/*
 * Shows a file from the app's base directory in a web view. NavigationHelper turns the page's
 * navigation into LoadState, and the LoadState handler here appends the navigation parameter to
 * the base directory.
 */
using System;
using GIFPlayerSample.Common;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace GIFPlayerSample
{
    // A page that shows the address it is handed in a web view.
    public sealed partial class WebBrowserPage : Page
    {
        private WebView WebView = null;

        public WebBrowserPage()
        {
            InitializeComponent();
            NavigationHelper = new NavigationHelper(this);
            // Hooked in the constructor, before navigation reaches OnNavigatedTo, which raises
            // LoadState.
            NavigationHelper.LoadState += navigationHelper_LoadState;
        }

        public ObservableDictionary DefaultViewModel { get; } = new();
        public NavigationHelper NavigationHelper { get; }

        /// <summary>
        /// Example: the parameter Assets/sample.gif gives the base directory followed by
        /// Assets/sample.gif.
        /// </summary>
        private void navigationHelper_LoadState(object sender, LoadStateEventArgs e) => WebView.Navigate(new Uri(AppContext.BaseDirectory + e.NavigationParameter));

        private void Back_Click(object sender, RoutedEventArgs e) => NavigationHelper.GoBack();

        protected override void OnNavigatedTo(NavigationEventArgs e) => NavigationHelper.OnNavigatedTo(e);
        protected override void OnNavigatedFrom(NavigationEventArgs e) => NavigationHelper.OnNavigatedFrom(e);

        private void InitializeComponent() => Application.LoadComponent(this, new Uri("ms-appx:///WebBrowserPage.xaml"));
    }
}
