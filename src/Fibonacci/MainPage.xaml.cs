/*
 * Shows one step of a counter that starts at 0, and a 15-minute timer moves it on. Each step opens
 * a fresh copy of this page with the new value in its query string. OnNavigatedTo reads that value
 * or, on a visit without one, starts at 0 and asks whether to keep the screen on; moveFibo then
 * increments the value and navigates. The two ad banners and the timer are attached while the page
 * is shown and detached when it is left. The displayed image is fetched from a remote address
 * keyed by the value, and easyfibo maps an index to a Fibonacci number from a fixed table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Phone.Shell;


using Microsoft.Advertising.Mobile.UI;
using Microsoft.Xna.Framework;



namespace Fibonacci
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Current index kept as text, because it is read straight from the query string and
        /// written back into URIs; moveFibo parses it before each step.
        /// </summary>
        private string i;
        private AdControl adControl1;
        private AdControl adControl2;
        private PhoneApplicationService phoneAppService = PhoneApplicationService.Current;
        /// <summary>
        /// The timer only advances the number after the consent prompt has been answered, on this
        /// page or, for a page that the timer opened, on the first one; until then, ticks do nothing.
        /// </summary>
        private bool bLockScreenResponse;
        private DispatcherTimer timer;

        public MainPage()
        {
            InitializeComponent();
            bLockScreenResponse = false;

            string[] adUnits = { "AD_UNIT_ID_0", "AD_UNIT_ID_1", "AD_UNIT_ID_2", "AD_UNIT_ID_3", "AD_UNIT_ID_4", "AD_UNIT_ID_5", "AD_UNIT_ID_6", "AD_UNIT_ID_7", "AD_UNIT_ID_8", "AD_UNIT_ID_9" };
            Random rng = new Random();
            // Random.Next's upper bound is exclusive, so every entry of adUnits can be picked.
            adControl1 = GetNewAdControl(adUnits[rng.Next(0, adUnits.Length)]);
            // Drawn independently of the first pick, so both banners can end up with the same
            // unit.
            adControl2 = GetNewAdControl(adUnits[rng.Next(0, adUnits.Length)]);

            timer = new DispatcherTimer();
            // 900000 ms is 15 minutes between steps.
            timer.Interval = TimeSpan.FromMilliseconds(900000);
            timer.Tick += (s, e) =>
            {
                // Ticks before the prompt is answered are dropped rather than queued, so the first
                // step comes on the first tick after the answer.
                if (bLockScreenResponse == true)
                {
                    moveFibo();
                    FrameworkDispatcher.Update(); 
                }
            };
            timer.Start();
        }

        public void moveFibo()
        {
            // Convert.ToInt32 turns a null i into 0 and throws FormatException on text that is not
            // a whole number.
            int next = Convert.ToInt32(i);
            next++;
            // Values run 0 through 151; from 151 the next step gives 152, which is replaced by 0.
            if (next == 152) { next = 0; }
            i = next.ToString();
            // Navigating to the same page with a new query builds another page instance, whose
            // OnNavigatedTo takes its value from i in the query, while this instance's
            // OnNavigatedFrom stops its timer.
            NavigationService.Navigate(new Uri("/MainPage.xaml?i=" + next.ToString(), UriKind.Relative));
        }

        private AdControl GetNewAdControl(string adUnitId)
        {
            var c = new AdControl("YOUR_AD_APPLICATION_ID", adUnitId, true);
            // Every banner gets the same fixed 480 by 80 size, whatever its unit.
            c.Width = 480;
            c.Height = 80;
            return c;
        }

        /// <summary>
        /// The banners leave the panel when the page is navigated away from; OnNavigatedTo adds
        /// them back, so one control is never placed in two parents. The timer stops with them and
        /// starts again there, so only the page shown moves the number on.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            timer.Stop();
            ContentPanel.Children.Remove(adControl1);
            ContentPanel.Children.Remove(adControl2);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            timer.Start();
            // The banners are always added and removed as a pair, so checking the first tells
            // whether both are already in the panel.
            if (!ContentPanel.Children.Contains(adControl1))
            {
                ContentPanel.Children.Add(adControl1);
                ContentPanel.Children.Add(adControl2);
                adControl1.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                adControl2.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                adControl1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                adControl2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
            // A missing i means the page was opened without a query, such as at launch; only in
            // that case is the prompt shown and the index reset to 0.
            if (!this.NavigationContext.QueryString.TryGetValue("i", out i))
            {
                i = "0";
                // Either answer lets the timer proceed; only OK also turns off idle detection, so
                // after Cancel the number still advances but the screen may lock.
                if (MessageBox.Show("This application would like to disable the lock screen so the Sun Clock can continue displaying uninterupted. When you exit this application, your lock screen will be reenabled. Is this ok? ", "Disable Lock Screen?", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    phoneAppService.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                    bLockScreenResponse = true;
                }
                else
                {
                    bLockScreenResponse = true;
                }
            }
            else
            {
                // Opened by the timer, after the prompt: this page moves the number on now, and the
                // page before it leaves the back stack so that it is released.
                bLockScreenResponse = true;
                if (NavigationService.BackStack.Any())
                    NavigationService.RemoveBackEntry();
            }
            // The image is requested again on every visit, with the current index appended to a
            // fixed remote address, so each step loads the picture for its own number.
            Uri php = new Uri("http://fibo.example/crafty/pngr.php?i=" + i, UriKind.Absolute);
            image1.Source = new BitmapImage(php);
        }

        /// <summary>
        /// Returns the n-th Fibonacci number as text from a precomputed table of 151 entries,
        /// indices 0 through 150; for example n = 10 gives "55". Text is used because entries past
        /// index 92 exceed long.MaxValue.
        /// </summary>
        public static string easyfibo(int n)
        {
            string[] fibos =
            {
                "0", "1", "1", "2", "3", "5", "8", "13", "21", "34",
                "55", "89", "144", "233", "377", "610", "987", "1597", "2584", "4181",
                "6765", "10946", "17711", "28657", "46368", "75025", "121393", "196418", "317811", "514229",
                "832040", "1346269", "2178309", "3524578", "5702887", "9227465", "14930352", "24157817", "39088169", "63245986",
                "102334155", "165580141", "267914296", "433494437", "701408733", "1134903170", "1836311903", "2971215073", "4807526976", "7778742049",
                "12586269025", "20365011074", "32951280099", "53316291173", "86267571272", "139583862445", "225851433717", "365435296162", "591286729879", "956722026041",
                "1548008755920", "2504730781961", "4052739537881", "6557470319842", "10610209857723", "17167680177565", "27777890035288", "44945570212853", "72723460248141", "117669030460994",
                "190392490709135", "308061521170129", "498454011879264", "806515533049393", "1304969544928657", "2111485077978050", "3416454622906707", "5527939700884757", "8944394323791464", "14472334024676221",
                "23416728348467685", "37889062373143906", "61305790721611591", "99194853094755497", "160500643816367088", "259695496911122585", "420196140727489673", "679891637638612258", "1100087778366101931", "1779979416004714189",
                "2880067194370816120", "4660046610375530309", "7540113804746346429", "12200160415121876738", "19740274219868223167", "31940434634990099905", "51680708854858323072", "83621143489848422977", "135301852344706746049", "218922995834555169026",
                "354224848179261915075", "573147844013817084101", "927372692193078999176", "1500520536206896083277", "2427893228399975082453", "3928413764606871165730", "6356306993006846248183", "10284720757613717413913", "16641027750620563662096", "26925748508234281076009",
                "43566776258854844738105", "70492524767089125814114", "114059301025943970552219", "184551825793033096366333", "298611126818977066918552", "483162952612010163284885", "781774079430987230203437", "1264937032042997393488322", "2046711111473984623691759", "3311648143516982017180081",
                "5358359254990966640871840", "8670007398507948658051921", "14028366653498915298923761", "22698374052006863956975682", "36726740705505779255899443", "59425114757512643212875125", "96151855463018422468774568", "155576970220531065681649693", "251728825683549488150424261", "407305795904080553832073954",
                "659034621587630041982498215", "1066340417491710595814572169", "1725375039079340637797070384", "2791715456571051233611642553", "4517090495650391871408712937", "7308805952221443105020355490", "11825896447871834976429068427", "19134702400093278081449423917", "30960598847965113057878492344", "50095301248058391139327916261",
                "81055900096023504197206408605", "131151201344081895336534324866", "212207101440105399533740733471", "343358302784187294870275058337", "555565404224292694404015791808", "898923707008479989274290850145", "1454489111232772683678306641953", "2353412818241252672952597492098", "3807901929474025356630904134051", "6161314747715278029583501626149",
                "9969216677189303386214405760200"
            };
            // An n outside 0 through 150 throws IndexOutOfRangeException.
            return fibos[n];
        }
    }
}
