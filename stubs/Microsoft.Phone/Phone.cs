// Stand-in for the Windows Phone runtime's Microsoft.Phone and for the ad service's banner: only
// what the app uses, with no renderer; the console is the screen.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : FrameworkElement
    {
        public FrameworkElement Content { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
    }

    public class PhoneApplicationFrame : FrameworkElement
    {
        /// <summary>
        /// The page shown.
        /// </summary>
        public PhoneApplicationPage Content { get; private set; }

        /// <summary>
        /// The pages left by forward navigations, the newest last.
        /// </summary>
        internal List<PhoneApplicationPage> BackStack { get; } = new List<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>
        /// Opens the page whose XAML, in the app's assembly, the uri's path names, hands it the
        /// uri's query string, and puts the page shown before on the back stack.
        /// </summary>
        public void Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split('?');
            string file = parts[0].TrimStart('/');
            Assembly app = Application.Current.GetType().Assembly;
            if (app.GetManifestResourceInfo(file) == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(app.GetType(Application.ReadXaml(app, file).Attribute(Application.X + "Class").Value));
            page.NavigationContext = new NavigationContext();
            foreach (string pair in parts.Length > 1 ? parts[1].Split('&') : new string[0])
            {
                string[] nameAndValue = pair.Split('=', 2);
                page.NavigationContext.QueryString[Uri.UnescapeDataString(nameAndValue[0])] = Uri.UnescapeDataString(nameAndValue[^1]);
            }
            page.NavigationService = new NavigationService(this);
            var e = new NavigationEventArgs();
            Content?.OnNavigatedFrom(e);
            if (Content != null)
                BackStack.Add(Content);
            Content = page;
            page.OnNavigatedTo(e);
            Console.WriteLine(source);
            Navigated?.Invoke(this, e);
        }

        /// <summary>
        /// Removes the newest page from the back stack; throws when there is none.
        /// </summary>
        internal void RemoveBackEntry() => BackStack.RemoveAt(BackStack.Count - 1);
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        IdleDetectionMode userIdleDetectionMode;

        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode
        {
            get => userIdleDetectionMode;
            set
            {
                userIdleDetectionMode = value;
                Console.WriteLine("UserIdleDetectionMode: " + value);
            }
        }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;
    }
}

namespace Microsoft.Advertising.Mobile.UI
{
    /// <summary>
    /// Stand-in for the ad service's banner: an element that shows nothing.
    /// </summary>
    public class AdControl : FrameworkElement
    {
        public AdControl(string applicationId, string adUnitId, bool isAutoRefreshEnabled) { }
    }
}
