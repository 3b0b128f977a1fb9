/*
 * Decodes a GIF file, named relative to the app's base directory, into bitmaps with delays, and
 * shows one at a time as the control's background brush. Changing Source reloads the file, and
 * changing IsAnimating starts or stops a timer whose tick moves to the next frame, wrapping back
 * to the first. Each shown frame restarts the timer with its own delay, and playback is the same
 * whether IsAnimating is set before or after Source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using StbImageSharp;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace GIFPlayer
{
    // Shows the animated GIF at Source, playing it while IsAnimating is true.
    public class GIF : Control
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(string), typeof(GIF), new PropertyMetadata(null, (d, e) => ((GIF)d).Load()));

        public static readonly DependencyProperty IsAnimatingProperty =
            DependencyProperty.Register("IsAnimating", typeof(bool), typeof(GIF), new PropertyMetadata(false, (d, e) => ((GIF)d).Animate()));

        private readonly DispatcherTimer _timer = new();
        private readonly List<(WriteableBitmap Bitmap, TimeSpan Delay)> _frames = new();
        private int _index;

        /// <summary>
        /// With three frames, a tick at index 2 shows (2 + 1) % 3 = 0. Animate starts the timer
        /// only when frames are loaded, and Load stops it before clearing them.
        /// </summary>
        public GIF() => _timer.Tick += (sender, e) => Show((_index + 1) % _frames.Count);

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool IsAnimating
        {
            get => (bool)GetValue(IsAnimatingProperty);
            set => SetValue(IsAnimatingProperty, value);
        }

        private void Load()
        {
            _timer.Stop();
            _frames.Clear();
            // Cleared first, so an empty Source, or a file that fails to open or decode, leaves no
            // picture; the catch below only empties the list.
            Background = null;
            if (string.IsNullOrEmpty(Source))
            {
                return;
            }
            try
            {
                using var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, Source));
                foreach (var frame in ImageResult.AnimatedGifFramesFromStream(stream, ColorComponents.RedGreenBlueAlpha))
                {
                    // The decoder reuses one RGBA array for every frame: copy it now, as premultiplied BGRA.
                    var pixels = new byte[frame.Data.Length];
                    for (int i = 0; i < pixels.Length; i += 4)
                    {
                        int alpha = frame.Data[i + 3];
                        // Example: RGBA (200, 100, 50, 128) becomes B = 50 * 128 / 255 = 25, G =
                        // 50, R = 100, A = 128, while opaque pixels keep their values.
                        pixels[i] = (byte)(frame.Data[i + 2] * alpha / 255);
                        pixels[i + 1] = (byte)(frame.Data[i + 1] * alpha / 255);
                        pixels[i + 2] = (byte)(frame.Data[i] * alpha / 255);
                        pixels[i + 3] = (byte)alpha;
                    }
                    var bitmap = new WriteableBitmap(frame.Width, frame.Height);
                    pixels.CopyTo(bitmap.PixelBuffer);
                    // A delay of zero or less becomes 100 ms.
                    _frames.Add((bitmap, TimeSpan.FromMilliseconds(frame.DelayInMs > 0 ? frame.DelayInMs : 100)));
                }
                // Show calls Animate, so playback starts at once if IsAnimating was already true.
                Show(0);
            }
            catch
            {
                _frames.Clear();
            }
        }

        private void Show(int index)
        {
            _index = index;
            Background = new ImageBrush { ImageSource = _frames[index].Bitmap };
            Animate();
        }

        private void Animate()
        {
            _timer.Stop();
            if (IsAnimating && _frames.Count > 0)
            {
                _timer.Interval = _frames[_index].Delay;
                _timer.Start();
            }
        }
    }
}
