using System;
using System.IO;
using System.Linq;
using System.Reflection;
using HumanRadar.AndroidHost;
using HumanRadar.Controller;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

// The app keeps its state in process-wide singletons, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HumanRadar.Tests
{
    /// <summary>
    /// Starts the app as the host does, each time as a fresh install in a new process would: a new
    /// home folder, and the app's singletons let go.
    /// </summary>
    public static class Phone
    {
        public static void NewHome()
        {
            var home = Path.Combine(Path.GetTempPath(), "humanradar-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
        }

        public static Host Start(string scan = "", bool bluetoothOff = false, string answer = "y")
        {
            NewHome();
            foreach (var singleton in new[] { typeof(BLE), typeof(DataBase) })
            {
                singleton.GetField("_Default", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            var host = new Host(Scan(scan), bluetoothOff, new StringWriter());
            host.Input.Deliver(answer);
            host.Start();
            return host;
        }

        /// <summary>
        /// Writes what the radio hears into the home folder; the scan file is read again each
        /// second.
        /// </summary>
        public static string Scan(string lines)
        {
            var file = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "scan.txt");
            File.WriteAllText(file, lines);
            return file;
        }

        public static bool RunUntil(this Host host, Func<bool> done, double seconds)
        {
            return host.Loop.RunUntil(done, TimeSpan.FromSeconds(seconds));
        }

        public static T Find<T>(this Host host, string name)
        {
            return host.CurrentPage.FindByName<T>(name);
        }

        /// <summary>
        /// The radar's device dots: they are its only pure black pixels.
        /// </summary>
        public static int BlackPixels(this Host host)
        {
            using (var image = host.PaintRadar())
            using (var bitmap = SKBitmap.FromImage(image))
            {
                return bitmap.Pixels.Count(p => p == SKColors.Black);
            }
        }
    }
}
