/*
 * Drives the whole app through the test host in real time. Each test calls Phone.Start, which
 * gives a fresh home folder, clears the BLE and DataBase singletons, writes the scan file the
 * radio reads and answers the permission prompt. RunUntil then pumps the host's loop until a
 * condition holds or the given seconds run out. Results are read from named controls on the
 * current page, from the count of black pixels in the painted radar, and from DataBase.Default. A
 * false RunUntil checks that something did not happen within that time.
 */
using System;
using System.Globalization;
using System.Linq;
using HumanRadar.Controller;
using HumanRadar.Model;
using Xamarin.Forms;
using Xunit;

namespace HumanRadar.Tests
{
    /// <summary>
    /// The jobs, through App and its pages as the host starts them, in real time.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// Each scan line holds a device id, a signal strength and the name that the saved contact
        /// later carries. At -60 Near is the stronger signal, and in these tests it is the only
        /// device that becomes a contact.
        /// </summary>
        const string Near = "3f2a8c1e-5b7d-4e9f-a1c3-2d4e6f8a0b1c -60 Near\n";
        const string Far = "5a1b2c3d-4e5f-4061-8728-394a5b6c7d8e -85 Far\n";

        [Fact]
        public void RadarDrawsADotForAScannedDevice()
        {
            var host = Phone.Start();
            // With an empty scan file no dot may appear within three seconds, so any later dot
            // comes from the scan written below.
            Assert.False(host.RunUntil(() => host.BlackPixels() > 0, 3));

            // This rewrites scan.txt under the home folder that Start set up. The host reads the
            // file again each second, so the device shows up without a restart.
            Phone.Scan(Far);
            Assert.True(host.RunUntil(() => host.BlackPixels() > 0, 6));
        }

        [Fact]
        public void DeviceSilentForTenSecondsLeavesTheRadar()
        {
            var host = Phone.Start(Far);
            Assert.True(host.RunUntil(() => host.BlackPixels() > 0, 6));

            // Emptying the scan silences the device. The dot must stay for the first 7 seconds and
            // be gone by about 14, which brackets a ten-second timeout.
            Phone.Scan("");
            Assert.False(host.RunUntil(() => host.BlackPixels() == 0, 7));
            Assert.True(host.RunUntil(() => host.BlackPixels() == 0, 7));
        }

        [Fact]
        public void CloseDeviceBecomesOneContactAndTheLabelCountsIt()
        {
            var host = Phone.Start(Near + Far);
            var today = host.Find<Label>("ContactsToday");

            // The 25-second limit leaves time for readings to be averaged before a contact is
            // recorded. The week label is read only once today's count has reached 1.
            Assert.True(host.RunUntil(() => today.Text == "1", 25));
            Assert.Equal("1", host.Find<Label>("ContactsWeek").Text);
            // Near keeps being heard for three more seconds, yet the count stays at 1, so a device
            // already stored today is not counted again.
            Assert.False(host.RunUntil(() => today.Text != "1", 3));
            var contact = Assert.Single(DataBase.Default.GetContactForTwoDay());
            Assert.Equal("Near", contact.Name);
            Assert.True(contact.Meter < 2);
        }

        [Fact]
        public void CountsAreReadAgainOnlyWhileTheAppIsVisible()
        {
            var host = Phone.Start();
            var today = host.Find<Label>("ContactsToday");
            // The contact is saved straight to the database while the app sleeps, so only a
            // refresh after Resume can bring it onto the label.
            host.Sleep();
            DataBase.Default.SaveContact(new Contact { Device = Guid.NewGuid(), Meter = 1, Date = DateTime.UtcNow });

            Assert.False(host.RunUntil(() => today.Text == "1", 5));
            host.Resume();
            Assert.True(host.RunUntil(() => today.Text == "1", 3));
        }

        [Fact]
        public void UnitsSwitchIsSavedAndTheListShowsFeet()
        {
            var host = Phone.Start();
            // With feet chosen, 1.5 m is listed as 4.92 ft, since 1.5 / 0.3048 ≈ 4.921.
            DataBase.Default.SaveContact(new Contact { Device = Guid.NewGuid(), Meter = 1.5, Date = DateTime.UtcNow });

            Assert.True(host.Toggle("FeetsMeters"));
            Assert.False(DataBase.Default.IsMeter());
            Assert.True(host.Tap("Alarms"));
            Assert.True(host.RunUntil(() => host.CurrentPage is SecondPage, 1));
            Assert.Equal("4.92' ft", Assert.Single(((SecondPage)host.CurrentPage).ListOfContact).Meter);
        }

        [Fact]
        public void ContactsListShowsYesterdayAndTodayNewestFirstAndOpensAndCloses()
        {
            var host = Phone.Start();
            var now = DateTime.UtcNow;
            // The three dates are yesterday at midnight, now, and two days ago. Only the first two
            // fall in the listed span, and now must come first.
            foreach (var date in new[] { now.Date.AddDays(-1), now, now.Date.AddDays(-2) })
            {
                DataBase.Default.SaveContact(new Contact { Device = Guid.NewGuid(), Meter = 1.25, Date = date });
            }

            Assert.True(host.Swipe(SwipeDirection.Left));
            Assert.True(host.RunUntil(() => host.CurrentPage is SecondPage, 1));
            var list = ((SecondPage)host.CurrentPage).ListOfContact;
            // Dates are compared as local-time strings in the current culture, matching how the
            // page formats them.
            Assert.Equal(new[] { now.ToLocalTime().ToString(), now.Date.AddDays(-1).ToLocalTime().ToString() }, list.Select(c => c.Date));
            Assert.All(list, c => Assert.Equal("1.25 m", c.Meter));

            // Back from the background, the page appears again and lists each contact once.
            host.Sleep();
            host.Resume();
            // The page appears again after Resume, yet the count is still 2.
            Assert.Equal(2, list.Count);

            // Both ways back to the radar, tapping Radar and swiping right, are checked, as are
            // both ways to the list.
            Assert.True(host.Tap("Radar"));
            Assert.True(host.RunUntil(() => host.CurrentPage is MainPage, 1));
            Assert.True(host.Tap("Alarms"));
            Assert.True(host.RunUntil(() => host.CurrentPage is SecondPage, 1));
            Assert.True(host.Swipe(SwipeDirection.Right));
            Assert.True(host.RunUntil(() => host.CurrentPage is MainPage, 1));
        }

        [Fact]
        public void RefusedPermissionShowsItsBannerAndTogglingAsksAgain()
        {
            // Answering "n" refuses permission, so both banners show and no scan starts even
            // though Far is in the scan file.
            var host = Phone.Start(Far, answer: "n");
            Assert.True(host.RunUntil(() => host.Find<StackLayout>("BluetoothPermission").IsVisible, 1));
            Assert.True(host.Find<StackLayout>("Notify").IsVisible);
            Assert.False(host.RunUntil(() => host.Radio.IsScanning, 2));

            Assert.True(host.Toggle("BluetoothPermission"));
            // Toggling asks again, and this "y" answers that new prompt.
            host.Input.Deliver("y");
            Assert.True(host.RunUntil(() => host.Radio.IsScanning, 2));
        }

        [Fact]
        public void BluetoothOffShowsItsBannerAndTogglingSwitchesItOnAndScans()
        {
            var host = Phone.Start(Far, bluetoothOff: true);
            var banner = host.Find<StackLayout>("BluetoothState");
            Assert.True(host.RunUntil(() => banner.IsVisible, 1));
            Assert.True(host.Find<StackLayout>("Notify").IsVisible);
            Assert.False(host.RunUntil(() => host.Radio.IsScanning, 2));

            Assert.True(host.Toggle("BluetoothState"));
            // Both conditions are waited for together, because the banner hides and scanning
            // starts within the same two seconds.
            Assert.True(host.RunUntil(() => host.Radio.IsScanning && !banner.IsVisible, 2));
            Assert.False(host.Find<StackLayout>("Notify").IsVisible);
        }

        [Fact]
        public void RussianTextForRuRu()
        {
            // CurrentUICulture is kept and restored in finally so that later tests run in the
            // original culture.
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
                var host = Phone.Start();
                // The Alarms frame holds a stack with a single label, and that label's text is the
                // one localized for ru-RU.
                var alarms = (StackLayout)host.Find<Frame>("Alarms").Content;
                Assert.Equal("Тревоги", alarms.Children.OfType<Label>().Single().Text);
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }
    }
}
