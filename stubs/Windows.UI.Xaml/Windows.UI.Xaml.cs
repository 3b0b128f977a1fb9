// Stand-in for the Windows XAML framework, which does not run here: it runs the app's own code, draws nothing and prints nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Windows.ApplicationModel.Activation;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);
    public class ApplicationInitializationCallbackParams { }
    public class RoutedEventArgs { }
    public class UIElement : DependencyObject { }
    public class FrameworkElement : UIElement { }

    public class PropertyMetadata
    {
        internal object DefaultValue;
        internal PropertyChangedCallback Callback;
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) => (DefaultValue, Callback) = (defaultValue, propertyChangedCallback);
    }

    public class DependencyProperty
    {
        internal PropertyMetadata Metadata;
        /// <summary>
        /// Keeps only the metadata and ignores the name, property type and owner type, unlike the
        /// platform, which registers the property under that name for the owner.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata) => new() { Metadata = typeMetadata };
    }

    public class DependencyPropertyChangedEventArgs
    {
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new();

        public object GetValue(DependencyProperty dp) => _values.TryGetValue(dp, out object value) ? value : dp.Metadata.DefaultValue;

        public void SetValue(DependencyProperty dp, object value)
        {
            object oldValue = GetValue(dp);
            _values[dp] = value;
            if (!Equals(oldValue, value))
            {
                dp.Metadata.Callback?.Invoke(this, new() { OldValue = oldValue, NewValue = value });
            }
        }
    }

    public class Window
    {
        public static Window Current { get; } = new();
        public UIElement Content { get; set; }
        /// <summary>
        /// Does nothing here, whereas the platform's Activate shows the window and brings it to the
        /// foreground.
        /// </summary>
        public void Activate() { }
    }

    // Ticks on a thread-pool thread; once Stop returns, no Tick of that run comes.
    public class DispatcherTimer
    {
        private Timer _timer;
        public TimeSpan Interval { get; set; }
        /// <summary>
        /// Raised under the timer's lock rather than on the UI thread, where the platform's
        /// DispatcherTimer raises it.
        /// </summary>
        public event EventHandler<object> Tick;

        public void Start()
        {
            lock (this)
            {
                Stop();
                Timer timer = null;
                timer = _timer = new(s => { lock (this) if (_timer == timer) Tick?.Invoke(this, null); });
                timer.Change(Interval, Interval);
            }
        }

        public void Stop()
        {
            lock (this)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }

    public class Application
    {
        public Application() => Current = this;
        public static Application Current { get; private set; }
        protected virtual void OnLaunched(LaunchActivatedEventArgs args) { }

        /// <summary>
        /// Calls OnLaunched and then blocks the calling thread for good with no message loop,
        /// unlike the platform's Start, which runs the app's dispatcher until the app exits.
        /// </summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            callback(new());
            Current.OnLaunched(new());
            Thread.Sleep(Timeout.Infinite);
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var root = XElement.Load(AppContext.BaseDirectory + resourceLocator.AbsolutePath.TrimStart('/'));
            ((UserControl)component).Content = Create(component, root.Elements().Single());
        }

        private static UIElement Create(object component, XElement element)
        {
            string ns = element.Name.NamespaceName, name = element.Name.LocalName;
            var xamlType = ns.StartsWith("using:") ? ((IXamlMetadataProvider)Current).GetXamlType(ns.Substring(6) + "." + name) : null;
            object instance = xamlType?.ActivateInstance() ?? System.Activator.CreateInstance(Type.GetType("Windows.UI.Xaml.Controls." + name));
            foreach (var attribute in element.Attributes())
            {
                string text = attribute.Value;
                name = attribute.Name.LocalName;
                var member = xamlType?.GetMember(name);
                var property = instance.GetType().GetProperty(name);
                if (name == "Name")
                {
                    component.GetType().GetField(text, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, instance);
                }
                else if (member != null)
                {
                    member.SetValue(instance, Convert.ChangeType(text, member.Type.UnderlyingType));
                }
                else if (property != null)
                {
                    property.SetValue(instance, Convert.ChangeType(text, property.PropertyType));
                }
                else
                {
                    var e = instance.GetType().GetEvent(name);
                    e.AddEventHandler(instance, Delegate.CreateDelegate(e.EventHandlerType, component, text));
                }
            }
            foreach (var child in element.Elements())
            {
                ((StackPanel)instance).Children.Add(Create(component, child));
            }
            return (UIElement)instance;
        }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public class Control : FrameworkElement { public Brush Background { get; set; } }
    public class UserControl : Control { public UIElement Content { get; set; } }
    public class Button : ButtonBase { }
    public class StackPanel : FrameworkElement { public List<UIElement> Children { get; } = new(); }

    public class Page : UserControl
    {
        public Frame Frame { get; internal set; }
        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
    }

    public class Frame : Control
    {
        private readonly Stack<(Type, object)> _entries = new();
        public object Content { get; private set; }
        public bool CanGoBack => BackStackDepth > 0;
        public int BackStackDepth => _entries.Count - 1;

        public void Navigate(Type sourcePageType, object parameter)
        {
            _entries.Push((sourcePageType, parameter));
            Show(NavigationMode.New);
        }

        public void GoBack()
        {
            _entries.Pop();
            Show(NavigationMode.Back);
        }

        private void Show(NavigationMode mode)
        {
            var (type, parameter) = _entries.Peek();
            var page = (Page)((IXamlMetadataProvider)Application.Current).GetXamlType(type).ActivateInstance();
            page.Frame = this;
            var e = new NavigationEventArgs(parameter, mode);
            (Content as Page)?.OnNavigatedFrom(e);
            Content = page;
            page.OnNavigatedTo(e);
        }
    }

    public class WebView : FrameworkElement
    {
        public Uri Source { get; set; }
        /// <summary>
        /// Only stores the address, whereas the platform's WebView loads and shows the content.
        /// </summary>
        public void Navigate(Uri source) => Source = source;
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class ButtonBase : Control
    {
        public object Content { get; set; }
        public event RoutedEventHandler Click;
        internal void OnClick() => Click?.Invoke(this, new());
    }
}

namespace Windows.UI.Xaml.Automation.Peers
{
    public class ButtonAutomationPeer
    {
        private readonly Button _owner;
        public ButtonAutomationPeer(Button owner) => _owner = owner;
        public void Invoke() => _owner.OnClick();
    }
}

namespace Windows.UI.Xaml.Navigation
{
    public enum NavigationMode { New, Back }

    public class NavigationEventArgs
    {
        public NavigationEventArgs(object parameter, NavigationMode navigationMode) => (Parameter, NavigationMode) = (parameter, navigationMode);
        public object Parameter { get; }
        public NavigationMode NavigationMode { get; }
    }
}

namespace Windows.UI.Xaml.Markup
{
    public interface IXamlMetadataProvider
    {
        IXamlType GetXamlType(Type type);
        IXamlType GetXamlType(string fullName);
    }

    public interface IXamlType
    {
        string FullName { get; }
        Type UnderlyingType { get; }
        object ActivateInstance();
        IXamlMember GetMember(string name);
        void AddToMap(object instance, object key, object value);
    }

    public interface IXamlMember
    {
        IXamlType Type { get; }
        object GetValue(object instance);
        void SetValue(object instance, object value);
    }
}

namespace Windows.UI.Xaml.Media
{
    public class Brush : DependencyObject { }
    public class ImageSource : DependencyObject { }
    public class ImageBrush : Brush { public ImageSource ImageSource { get; set; } }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public class WriteableBitmap : ImageSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight) => PixelBuffer = new Pixels { Bytes = new byte[pixelWidth * pixelHeight * 4] };
        public IBuffer PixelBuffer { get; }
    }

    internal class Pixels : IBuffer { internal byte[] Bytes; }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer { }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static void CopyTo(this byte[] source, IBuffer destination) => source.CopyTo(((Pixels)destination).Bytes, 0);
        public static byte[] ToArray(this IBuffer source) => (byte[])((Pixels)source).Bytes.Clone();
    }
}

namespace Windows.ApplicationModel.Activation
{
    /// <summary>
    /// Always empty here, unlike the platform, which passes the launch arguments.
    /// </summary>
    public class LaunchActivatedEventArgs { public string Arguments => string.Empty; }
}

// One type each, only so that the namespaces named by the generated code's using directives exist.
namespace Windows.UI.Xaml.Data
{
    public class Binding { }
}

namespace Windows.UI.Xaml.Shapes
{
    public class Shape : FrameworkElement { }
}
