// The phone's part, on the stand-in runtime: starts the app, opens its first page and keeps running
// so that the page's timer goes on.
using System;
using System.Threading;

var app = new Fibonacci.App();
app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
Thread.Sleep(Timeout.Infinite);
