/*
 * Starts the app once for all tests and checks it through the window's frame: the main page's GIF,
 * the XAML metadata provider with ObservableDictionary, frame-by-frame playback and pausing,
 * navigation to the web browser page and back, and NavigationHelper state. A frame is compared by
 * the first pixel's four bytes, with conditions polled for up to ten seconds. Each test ends with
 * MainPage shown again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using GIFPlayer;
using GIFPlayerSample.Common;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Xunit;

namespace GIFPlayerSample.Tests
{
    // Drives the app as Program.Main starts it; xunit runs these tests one at a time.
    public class AppTests
    {
        /// <summary>
        /// Premultiplied BGRA of opaque colours, so red is B 0, G 0, R 255, A 255.
        /// </summary>
        private static readonly byte[] Red = { 0, 0, 255, 255 }, Green = { 0, 255, 0, 255 }, Blue = { 255, 0, 0, 255 };

        static AppTests()
        {
            // Start never returns, so it runs on a background thread while the static constructor
            // waits for MainPage to appear.
            new Thread(() => Application.Start((p) => new App())) { IsBackground = true }.Start();
            Wait(() => Frame?.Content is MainPage);
        }

        private static IXamlMetadataProvider Provider => (IXamlMetadataProvider)Application.Current;
        private static Frame Frame => Window.Current.Content as Frame;
        private static List<UIElement> Children => ((StackPanel)((Page)Frame.Content).Content).Children;
        private static void Wait(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10)));
        /// <summary>
        /// Null while no image brush is set, as after an empty or failed load.
        /// </summary>
        private static byte[] Pixel(GIF gif) => gif.Background is ImageBrush brush ? ((WriteableBitmap)brush.ImageSource).PixelBuffer.ToArray()[..4] : null;
        private static void WaitFor(GIF gif, byte[] colour) => Wait(() => Pixel(gif)?.SequenceEqual(colour) == true);

        [Fact]
        public void StartShowsMainPageWithTheGifOfItsMarkup()
        {
            var gif = (GIF)Children[0];
            Assert.Equal("Assets/sample.gif", gif.Source);
            Assert.True(gif.IsAnimating);
        }

        [Fact]
        public void MetadataProviderFindsTypesMembersAndObservableMaps()
        {
            IXamlType gifType = Provider.GetXamlType("GIFPlayer.GIF");
            Assert.Same(gifType, Provider.GetXamlType(typeof(GIF)));
            Assert.Null(Provider.GetXamlType("GIFPlayer.Missing"));
            Assert.Equal(typeof(bool), gifType.GetMember("IsAnimating").Type.UnderlyingType);
            IXamlType pageType = Provider.GetXamlType(typeof(WebBrowserPage));
            var page = (WebBrowserPage)pageType.ActivateInstance();
            var viewModel = (ObservableDictionary)pageType.GetMember("DefaultViewModel").GetValue(page);
            var changedKeys = new List<string>();
            viewModel.MapChanged += (sender, key) => changedKeys.Add(key);
            Provider.GetXamlType(typeof(ObservableDictionary)).AddToMap(viewModel, "Title", "GIF");
            Assert.Equal("GIF", page.DefaultViewModel["Title"]);
            viewModel["Title"] = "GIFs";
            viewModel.Remove("Missing");
            viewModel.Remove("Title");
            viewModel.Clear();
            // AddToMap, the indexer and the Remove of an existing key each report Title, the
            // Remove of a missing key reports nothing, and Clear reports null.
            Assert.Equal(new[] { "Title", "Title", "Title", null }, changedKeys);
        }

        [Fact]
        public void MainPageGifShowsItsFramesInTurnAndLoops()
        {
            var gif = (GIF)Children[0];
            WaitFor(gif, Red);
            var shown = new List<byte[]> { Red };
            while (shown.Count < 4)
            {
                byte[] pixel = null;
                // Records each change of colour, so three frames that loop give Red, Green, Blue,
                // Red.
                Wait(() => !(pixel = Pixel(gif)).SequenceEqual(shown.Last()));
                shown.Add(pixel);
            }
            Assert.Equal(new[] { Red, Green, Blue, Red }, shown);
        }

        [Fact]
        public void GifHoldsItsFrameWhileNotAnimatingAndShowsNothingWithoutAGif()
        {
            var gif = (GIF)Provider.GetXamlType("GIFPlayer.GIF").ActivateInstance();
            gif.Source = "Assets/sample.gif";
            gif.IsAnimating = true;
            WaitFor(gif, Green);
            gif.IsAnimating = false;
            byte[] held = Pixel(gif), shown = null;
            Thread.Sleep(600);
            Assert.Equal(held, Pixel(gif));
            gif.IsAnimating = true;
            Wait(() => !(shown = Pixel(gif)).SequenceEqual(held));
            // Playback resumes after the held frame: Blue follows Green, and Red is expected when
            // the timer had already moved on to Blue.
            Assert.Equal(held.SequenceEqual(Green) ? Blue : Red, shown);
            // An empty Source returns before loading, while the missing file and the markup file,
            // which is no GIF, both end in the catch; each leaves no background.
            foreach (var source in new[] { "", "Assets/missing.gif", "MainPage.xaml" })
            {
                gif.Source = source;
                Assert.Null(gif.Background);
            }
        }

        [Fact]
        public void WebBrowserButtonShowsTheGifAddressAndBackReturns()
        {
            var gif = (GIF)Children[0];
            // Children is read again from the current page, so after this click Children[1] is
            // WebBrowserPage's WebView and Children[0] its Back button.
            new ButtonAutomationPeer((Button)Children[1]).Invoke();
            byte[] held = Pixel(gif);
            // MainPage stopped its GIF when it was left, so the pixel must not change.
            Thread.Sleep(600);
            Assert.Equal(held, Pixel(gif));
            Assert.Equal(new Uri(AppContext.BaseDirectory + "Assets/sample.gif"), ((WebView)Children[1]).Source);
            new ButtonAutomationPeer((Button)Children[0]).Invoke();
            Assert.IsType<MainPage>(Frame.Content);
        }

        [Fact]
        public void NavigationHelperHandsSavedStateBackButNotToNew()
        {
            Frame.Navigate(typeof(WebBrowserPage), "Assets/sample.gif");
            NavigationHelper helper = ((WebBrowserPage)Frame.Content).NavigationHelper;
            Dictionary<string, object> loaded = null;
            helper.SaveState += (sender, e) => e.PageState["Scroll"] = 42;
            helper.LoadState += (sender, e) => loaded = e.PageState;
            Frame.Navigate(typeof(MainPage), null);
            Frame.GoBack();
            // Navigating to MainPage stored SaveState's 42 at this helper's depth, and going back
            // returns to that depth, so calling the helper with Back mode hands that state to
            // LoadState.
            helper.OnNavigatedTo(new NavigationEventArgs("Assets/sample.gif", NavigationMode.Back));
            Assert.Equal(42, loaded["Scroll"]);
            // A New navigation at the same depth drops the saved state, so PageState is null.
            helper.OnNavigatedTo(new NavigationEventArgs("Assets/sample.gif", NavigationMode.New));
            Assert.Null(loaded);
            // Returns to MainPage for the other tests.
            Frame.GoBack();
        }
    }
}
