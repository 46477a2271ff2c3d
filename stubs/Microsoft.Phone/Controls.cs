// Stand-in for the Windows Phone runtime's controls, pictures, timers and navigation: only what the
// app uses, with no renderer; the console is the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;

namespace System.Windows.Controls
{
    public class Grid : FrameworkElement
    {
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Image : FrameworkElement
    {
        public BitmapImage Source { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
        static readonly HttpClient Http = new HttpClient();

        // The console as it was when the picture was asked for: a fetch that ends later prints there.
        readonly TextWriter screen = Console.Out;

        public Uri UriSource { get; }

        /// <summary>
        /// Fetches the picture in the background (http_proxy applies), prints what came back and
        /// keeps the latest picture in screen.png.
        /// </summary>
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
            Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                using HttpResponseMessage response = await Http.GetAsync(UriSource);
                byte[] picture = await response.Content.ReadAsByteArrayAsync();
                screen.WriteLine($"{UriSource}: {(int)response.StatusCode} {response.Content.Headers.ContentType}, {picture.Length} bytes");
                if (response.IsSuccessStatusCode)
                    File.WriteAllBytes("screen.png", picture);
            }
            catch (Exception e)
            {
                screen.WriteLine($"{UriSource}: {e.Message}");
            }
        }
    }
}

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        /// <summary>
        /// The clock that started timers tick by; a test may replace it.
        /// </summary>
        public static TimeProvider Clock { get; set; } = TimeProvider.System;

        // Started timers go on until they are stopped; their ticks run one at a time.
        static readonly List<ITimer> Running = new List<ITimer>();

        ITimer timer;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        /// <summary>
        /// Starts the timer; a timer already started goes on as it was.
        /// </summary>
        public void Start()
        {
            lock (Running)
                if (timer == null)
                    Running.Add(timer = Clock.CreateTimer(_ => { lock (Running) Tick?.Invoke(this, EventArgs.Empty); }, null, Interval, Interval));
        }

        public void Stop()
        {
            lock (Running)
            {
                Running.Remove(timer);
                timer?.Dispose();
                timer = null;
            }
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }

    public class NavigationFailedEventArgs : EventArgs { }

    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public class NavigationService
    {
        readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public void Navigate(Uri source) => frame.Navigate(source);

        public IEnumerable<PhoneApplicationPage> BackStack => frame.BackStack;

        public void RemoveBackEntry() => frame.RemoveBackEntry();
    }
}
