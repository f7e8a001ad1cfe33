// Stand-in for Xamarin.Forms' Android platform (Forms.Init): the platform services on the main
// loop, a phone's screen of 1080x1920, no system styles, and sizes for the views the app shows.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HumanRadar.AndroidHost
{
    public class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop;

        public PlatformServices(MainLoop loop)
        {
            this.loop = loop;
        }

        public bool IsInvokeRequired => loop.IsInvokeRequired;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This is always Light, whereas on a device it follows the system's dark mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            loop.Post(TimeSpan.Zero, action);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            loop.StartTimer(interval, callback);
        }

        public Ticker CreateTicker()
        {
            return new LoopTicker(loop);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return new HttpClient().GetStreamAsync(uri);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            throw new NotSupportedException("No isolated storage on this host");
        }

        public void OpenUriAction(Uri uri)
        {
            // A device opens the URI in another app, such as a browser, but here it throws.
            throw new NotSupportedException("No browser on this host");
        }

        public void QuitApplication()
        {
            loop.Quit();
        }

        /// <summary>
        /// A label is as wide as its text at about 0.6 of its font size a character; a switch is
        /// Android's 51x31; every other view asks for no room of its own.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // A device measures the native view, but here sizes are estimated. For example, a
            // 10-character label at font size 14 asks for 84 by 19.6.
            switch (view)
            {
                case Label label:
                    var width = Math.Min((label.Text ?? "").Length * label.FontSize * 0.6, widthConstraint);
                    return new SizeRequest(new Size(width, label.FontSize * 1.4));
                case Switch _:
                    return new SizeRequest(new Size(51, 31));
                default:
                    return new SizeRequest(Size.Zero);
            }
        }

        class LoopTicker : Ticker
        {
            readonly MainLoop loop;
            bool enabled;

            public LoopTicker(MainLoop loop)
            {
                this.loop = loop;
            }

            protected override void EnableTimer()
            {
                enabled = true;
                loop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (enabled)
                    {
                        SendSignals();
                    }
                    return enabled;
                });
            }

            protected override void DisableTimer()
            {
                enabled = false;
            }
        }
    }

    public class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => PixelScreenSize;
        /// <summary>
        /// A device reports its display density, but here device-independent units equal pixels.
        /// </summary>
        public override double ScalingFactor => 1;
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }
}
