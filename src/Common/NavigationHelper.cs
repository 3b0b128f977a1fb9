/*
 * Lets a page go back through its Frame and keeps page state in one static map keyed by back-stack
 * depth, which every helper shares. The page forwards its navigation overrides to this class.
 * OnNavigatedTo records the depth and raises LoadState with any state saved at that depth.
 * OnNavigatedFrom raises SaveState to fill a fresh dictionary and stores it at that depth.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace GIFPlayerSample.Common
{
    // Back navigation for a page, and its page state kept per back-stack depth.
    public class NavigationHelper : DependencyObject
    {
        private static Dictionary<int, Dictionary<string, object>> _pageStates = new();
        private Page _page;
        private int _pageDepth;

        public NavigationHelper(Page page) => _page = page;

        public event LoadStateEventHandler LoadState;
        public event SaveStateEventHandler SaveState;

        public bool CanGoBack() => _page.Frame != null && _page.Frame.CanGoBack;

        public void GoBack()
        {
            if (CanGoBack())
            {
                _page.Frame.GoBack();
            }
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            _pageDepth = _page.Frame.BackStackDepth;
            // A new navigation discards state left at this depth by an earlier page, so only a
            // return to the page gets saved state; when nothing is saved, PageState is null.
            if (e.NavigationMode == NavigationMode.New)
            {
                _pageStates.Remove(_pageDepth);
            }
            LoadState?.Invoke(this, new LoadStateEventArgs(e.Parameter, _pageStates.GetValueOrDefault(_pageDepth)));
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            var pageState = new Dictionary<string, object>();
            SaveState?.Invoke(this, new SaveStateEventArgs(pageState));
            // Replaces whatever was stored at this depth, with an empty dictionary if no handler
            // adds anything.
            _pageStates[_pageDepth] = pageState;
        }
    }

    public class LoadStateEventArgs : EventArgs
    {
        public LoadStateEventArgs(object navigationParameter, Dictionary<string, object> pageState) => (NavigationParameter, PageState) = (navigationParameter, pageState);
        public object NavigationParameter { get; }
        public Dictionary<string, object> PageState { get; }
    }

    public class SaveStateEventArgs : EventArgs
    {
        public SaveStateEventArgs(Dictionary<string, object> pageState) => PageState = pageState;
        public Dictionary<string, object> PageState { get; }
    }
}
