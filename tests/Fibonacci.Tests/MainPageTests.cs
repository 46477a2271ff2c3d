using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using Fibonacci;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Extensions.Time.Testing;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Xunit;

// The stand-in runtime's state (Application.Current, the timers' clock, standard input) is shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainPageTests
{
    readonly FakeTimeProvider clock = new FakeTimeProvider();
    readonly App app;

    public MainPageTests()
    {
        // DispatcherTimer reads Clock only when a timer starts, so setting it before any page
        // exists covers every timer in the test. The property is static, so it stays set after the
        // test.
        DispatcherTimer.Clock = clock;
        app = new App();
    }

    // Navigates as the phone does; answer is what the user types at a dialog.
    MainPage Open(string uri, string answer = "")
    {
        // An empty answer gives no line to read, which the stub MessageBox treats as Cancel.
        Console.SetIn(new StringReader(answer));
        app.RootFrame.Navigate(new Uri(uri, UriKind.Relative));
        return (MainPage)app.RootFrame.Content;
    }

    /// <summary>
    /// Reads from whatever page the frame shows now, since a tick is expected to open a new page
    /// rather than change the old one.
    /// </summary>
    string ShownIndex() => ((MainPage)app.RootFrame.Content).NavigationContext.QueryString["i"];

    [Fact]
    public void StartOpensMainPageAndShowsTheFrame()
    {
        Assert.Null(app.RootVisual);
        Open("/MainPage.xaml");
        Assert.Same(app.RootFrame, app.RootVisual);
    }

    [Theory]
    [InlineData("OK", IdleDetectionMode.Disabled)]
    [InlineData("Cancel", IdleDetectionMode.Enabled)]
    public void FirstVisitAsksToDisableTheLockScreen(string answer, IdleDetectionMode mode)
    {
        Open("/MainPage.xaml", answer);
        Assert.Equal(mode, PhoneApplicationService.Current.UserIdleDetectionMode);
    }

    [Fact]
    public void PictureShowsTheIndexOfTheQueryString()
    {
        Assert.Equal("http://fibo.example/crafty/pngr.php?i=0", Open("/MainPage.xaml").image1.Source.UriSource.ToString());
        MainPage page = Open("/MainPage.xaml?i=7", "OK");
        // The OK typed for this second visit is not taken as an answer: the mode stays as the
        // first visit's empty answer left it.
        Assert.Equal(IdleDetectionMode.Enabled, PhoneApplicationService.Current.UserIdleDetectionMode);
        Assert.Equal("http://fibo.example/crafty/pngr.php?i=7", page.image1.Source.UriSource.ToString());
    }

    [Fact]
    public void TimerAdvancesTheIndexEveryFifteenMinutesOnceTheDialogIsAnswered()
    {
        // A page opened with an index comes after the dialog, and goes on from that index.
        Open("/MainPage.xaml?i=5");
        // One 15-minute interval takes the index from 5 to 6.
        clock.Advance(TimeSpan.FromMinutes(15));
        Assert.Equal("6", ShownIndex());

        MainPage answered = Open("/MainPage.xaml", "Cancel");
        // Fourteen minutes is one short of the interval, so the same page is still shown; the next
        // minute fires the first tick, and the index goes from 0 to 1.
        clock.Advance(TimeSpan.FromMinutes(14));
        Assert.Same(answered, app.RootFrame.Content);
        clock.Advance(TimeSpan.FromMinutes(1));
        Assert.Equal("1", ShownIndex());
        for (int tick = 2; tick <= 152; tick++)
            clock.Advance(TimeSpan.FromMinutes(15));
        // The first tick plus 151 more makes 152 ticks from index 0, after which the index is
        // expected to be back at 0.
        Assert.Equal("0", ShownIndex());
    }

    /// <summary>
    /// NoInlining keeps the page reference inside this method's frame, so no local of the test
    /// keeps the first page alive.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    WeakReference OpenFirstPage() => new WeakReference(Open("/MainPage.xaml", "OK"));

    [Fact]
    public void OnlyTheShownPageTicksAndPagesLeftBehindAreReleased()
    {
        WeakReference first = OpenFirstPage();
        clock.Advance(TimeSpan.FromMinutes(15));
        clock.Advance(TimeSpan.FromMinutes(15));
        GC.Collect();
        // The first page can be collected only if nothing still refers to it: not the frame's back
        // stack, and not a running timer, whose tick handler would hold it.
        Assert.False(first.IsAlive);

        PhoneApplicationPage shown = app.RootFrame.Content;
        Assert.Equal("2", ShownIndex());
        // Leaving the page by hand must stop its ticks, so the next interval changes nothing;
        // coming back resumes them, and the index goes from 2 to 3.
        shown.OnNavigatedFrom(new NavigationEventArgs());
        clock.Advance(TimeSpan.FromMinutes(15));
        Assert.Same(shown, app.RootFrame.Content);
        shown.OnNavigatedTo(new NavigationEventArgs());
        clock.Advance(TimeSpan.FromMinutes(15));
        Assert.Equal("3", ShownIndex());
    }

    [Fact]
    public void BannersSitAtTheTopAndBottomWhileThePageIsShown()
    {
        MainPage page = Open("/MainPage.xaml?i=3");
        AdControl[] banners = page.ContentPanel.Children.OfType<AdControl>().ToArray();
        Assert.Equal(2, banners.Length);
        Assert.Equal(VerticalAlignment.Top, banners[0].VerticalAlignment);
        Assert.Equal(VerticalAlignment.Bottom, banners[1].VerticalAlignment);
        Assert.All(banners, banner => Assert.Equal(HorizontalAlignment.Center, banner.HorizontalAlignment));

        Open("/MainPage.xaml?i=4");
        Assert.Empty(page.ContentPanel.Children.OfType<AdControl>());
        // The page is held as PhoneApplicationPage because MainPage, in another assembly, can only
        // override OnNavigatedTo as protected, so the base declaration is the one called here.
        PhoneApplicationPage comingBack = page;
        comingBack.OnNavigatedTo(new NavigationEventArgs());
        comingBack.OnNavigatedTo(new NavigationEventArgs());
        // Two returns must bring back the same two banners, in the same order, with no duplicates.
        Assert.Equal(banners, page.ContentPanel.Children.OfType<AdControl>());
    }

    [Fact]
    public void EasyfiboGivesTheNthNumberAsText()
    {
        Assert.Equal("55", MainPage.easyfibo(10));
        Assert.Equal("9969216677189303386214405760200", MainPage.easyfibo(150));
        // The range ends at 150: the value for 150 has 31 digits, more than a long can hold, and
        // 151 throws IndexOutOfRangeException.
        Assert.Throws<IndexOutOfRangeException>(() => MainPage.easyfibo(151));
    }
}
