// Stand-in for Android and the Android head's start: sets up Xamarin.Forms' platform, makes the
// stand-in radio, registers the desktop services, creates App and shows its pages as a text
// screen, sending start, sleep, resume, appearing and disappearing as Android's renderers do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using HumanRadar.Controller;
using HumanRadar.Utils;
using Plugin.BluetoothLE;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HumanRadar.AndroidHost
{
    public class Host
    {
        readonly TextWriter screen;

        /// <summary>
        /// MainActivity registers Hardware and BluetoothService by type, but this host registers
        /// one desktop instance of each. The Bluetooth permission is answered on standard input,
        /// and the radio hears only the scan file.
        /// </summary>
        public Host(string scanFile, bool bluetoothOff, TextWriter screen)
        {
            this.screen = screen;
            Loop = new MainLoop();
            SynchronizationContext.SetSynchronizationContext(Loop);
            Device.PlatformServices = new PlatformServices(Loop);
            Device.Info = new PhoneInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            // A phone always has its documents folder, where the app keeps its database.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));

            Radio = new Adapter(scanFile, !bluetoothOff);
            CrossBleAdapter.Current = Radio;
            DependencyService.RegisterSingleton<IHardware>(new DesktopHardware());
            DependencyService.RegisterSingleton<IBluetoothService>(new DesktopBluetoothService(Radio, Input, screen));
        }

        public MainLoop Loop { get; }
        public Adapter Radio { get; }
        public Input Input { get; } = new Input();
        public App App { get; private set; }

        NavigationPage Navigation => (NavigationPage)App.MainPage;
        public Page CurrentPage => Navigation.CurrentPage;

        public void Start()
        {
            App = new App();
            foreach (var element in Descendants(App.MainPage))
            {
                EnablePlatform(element);
            }
            // Setting IsPlatformEnabled by hand takes the place of the renderers Android attaches
            // to each element, including the elements of pages pushed later.
            App.DescendantAdded += (s, e) => EnablePlatform(e.Element);
            Navigation.Pushed += (s, e) =>
            {
                var stack = Navigation.Navigation.NavigationStack;
                stack[stack.Count - 2].SendDisappearing();
                // Its views were enabled after the page was laid out, so they are laid out again.
                foreach (var layout in Descendants(e.Page).OfType<Layout>().ToList())
                {
                    layout.ForceLayout();
                }
                e.Page.SendAppearing();
            };
            Navigation.Popped += (s, e) =>
            {
                e.Page.SendDisappearing();
                CurrentPage.SendAppearing();
            };
            // A device lays the navigation page out to its own screen, but here it is always laid
            // out at 1080 by 1920, matching PhoneInfo.
            Navigation.Layout(new Rectangle(0, 0, 1080, 1920));
            App.SendStart();
            Navigation.SendAppearing();
        }

        public void Sleep()
        {
            Navigation.SendDisappearing();
            App.SendSleep();
        }

        public void Resume()
        {
            App.SendResume();
            Navigation.SendAppearing();
        }

        /// <summary>
        /// Repaints the radar of the current page, if it has one, and gives what it drew.
        /// </summary>
        public SKImage PaintRadar()
        {
            // Android paints when the view is drawn, but here painting happens only on demand,
            // synchronously inside InvalidateSurface. The snapshot is therefore taken before the
            // handler is removed.
            var radar = Descendants(CurrentPage).OfType<SKCanvasView>().FirstOrDefault();
            SKImage image = null;
            EventHandler<SKPaintSurfaceEventArgs> take = (s, e) => image = e.Surface.Snapshot();
            if (radar != null)
            {
                radar.PaintSurface += take;
                radar.InvalidateSurface();
                radar.PaintSurface -= take;
            }
            return image;
        }

        /// <summary>
        /// Runs the commands read from the input, one a line, until quit or the input's end.
        /// </summary>
        public async Task ReadCommands()
        {
            string line;
            while ((line = await Input.Next()) != null)
            {
                var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                if (words[0] == "wait" && words.Length == 2 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                {
                    await Task.Delay(TimeSpan.FromSeconds(seconds));
                    continue;
                }
                Execute(words);
            }
            Loop.Quit();
        }

        void Execute(string[] words)
        {
            // A command alone, or a command and a name.
            var name = words.Length == 2 ? words[1] : null;
            switch (words.Length == 1 ? words[0] : name != null ? words[0] + " NAME" : null)
            {
                case "screen":
                    WriteScreen();
                    break;
                case "sleep":
                    Sleep();
                    break;
                case "resume":
                    Resume();
                    break;
                case "toggle NAME":
                    if (!Toggle(name))
                    {
                        screen.WriteLine($"no switch named {name}");
                    }
                    break;
                case "tap NAME":
                    if (!Tap(name))
                    {
                        screen.WriteLine($"nothing to tap named {name}");
                    }
                    break;
                case "swipe NAME":
                    if (!Enum.TryParse<SwipeDirection>(name, true, out var direction) || !Swipe(direction))
                    {
                        screen.WriteLine($"nothing to swipe {name}");
                    }
                    break;
                default:
                    screen.WriteLine($"unknown command: {string.Join(" ", words)}");
                    break;
            }
        }

        /// <summary>
        /// Flips the switch named so, or the one inside the element named so; tells whether there
        /// was one.
        /// </summary>
        public bool Toggle(string name)
        {
            var named = CurrentPage.FindByName(name) as Element;
            var toggle = named == null ? null : Descendants(named).OfType<Switch>().FirstOrDefault();
            if (toggle != null)
            {
                toggle.IsToggled = !toggle.IsToggled;
            }
            return toggle != null;
        }

        public bool Tap(string name)
        {
            var view = CurrentPage.FindByName(name) as View;
            var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            // SendTapped fires each recognizer directly, so unlike a touch on a device it reaches
            // the view even when the view is hidden.
            taps?.ForEach(tap => tap.SendTapped(view));
            return taps?.Count > 0;
        }

        public bool Swipe(SwipeDirection direction)
        {
            var swiped = false;
            foreach (var view in Descendants(CurrentPage).OfType<View>().ToList())
            {
                foreach (var swipe in view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(g => g.Direction == direction))
                {
                    swipe.SendSwiped(view, direction);
                    swiped = true;
                }
            }
            return swiped;
        }

        /// <summary>
        /// The current page's visible labels, switches and list rows in order; the radar, where
        /// the page has one, goes to radar.png.
        /// </summary>
        void WriteScreen()
        {
            foreach (var line in Lines(CurrentPage, null))
            {
                screen.WriteLine(line);
            }
            using (var radar = PaintRadar())
            using (var png = radar?.Encode(SKEncodedImageFormat.Png, 100))
            {
                if (png != null)
                {
                    File.WriteAllBytes("radar.png", png.ToArray());
                    screen.WriteLine("(radar drawn in radar.png)");
                }
            }
            screen.WriteLine();
        }

        static IEnumerable<string> Lines(Element element, string name)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            name = element.StyleId ?? name;
            switch (element)
            {
                case Label label:
                    yield return label.Text;
                    break;
                case Switch toggle:
                    yield return $"[{(toggle.IsToggled ? "on" : "off")}] {name}";
                    break;
                case ListView list:
                    foreach (var item in list.ItemsSource ?? new object[0])
                    {
                        var cell = (Cell)list.ItemTemplate.CreateContent();
                        cell.BindingContext = item;
                        yield return string.Join("  ", Descendants(cell).OfType<Label>().Select(l => l.Text));
                    }
                    yield break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var line in Lines(child, name))
                {
                    yield return line;
                }
            }
        }

        static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));
        }
    }
}
