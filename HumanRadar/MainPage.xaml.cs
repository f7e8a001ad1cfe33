/*
 * Draws a radar of nearby Bluetooth devices around the user and shows contact counts. BLE updates
 * reach ProcessDevice, which gives each device a fixed random angle and a radius scaled from its
 * measured meters. It then groups devices by sector and distance band into sectorDevices. The
 * paint handler draws the rings, the range labels and one dot or numbered cluster per group from
 * that dictionary. A two-second timer started in OnAppearing refreshes the contact counts and
 * repaints the canvas. Device positions use the cx/cy centre stored by the most recent paint.
 */
using HumanRadar.Controller;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using HumanRadar.Model;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using HumanRadar.Utils;
using Plugin.BluetoothLE;
using System.Diagnostics.Contracts;
using HumanRadar.RESX;
using Device = HumanRadar.Model.Device;

namespace HumanRadar {
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage {

        /// <summary>
        /// Radii are in unscaled canvas units; OnCanvasViewPaintSurface scales them so
        /// MAIN_DIAMETER (twice the main radius) fits the shorter side of the view.
        /// </summary>
        private const float MAIN_CIRCLE_RADIUS = 520f;
        private const float MAIN_DIAMETER = 1040f;
        private const float SECOND_CIRCLE_RADIUS = 260f;
        private const float MAIN_DASH_RADIUS = 390f;
        private const float SECOND_DASH_RADIUS = 260f;

        private const float USER_CIRCLE_RADIUS = 130f;
        private const float DEVICE_CIRCLE_RADIUS = 20f;
        private const float DEVICE_CLUSTER_CIRCLE_RADIUS = 35f;

        private SKPaint mainCirclePaint;
        private SKPaint secondCirclePaint;
        private SKPaint dashCirclePaint;


        private SKPaint userCirclePaint;
        private SKPaint deviceCirclePaint;
        private SKPaint deviceClusterCirclePaint;
        private SKPaint deviceClusterBorderPaint;
        private SKPaint textPaint;
        private SKPaint textClusterPaint;
        private SKSvg userPicture;

        private bool pageIsActive;
        private int redrawTimer;
        private bool meters = true;

        /// <summary>
        /// Key "[sector:band]" maps to the devices sharing that slice and distance band; the
        /// dictionary is rebuilt from scratch on every BLE update.
        /// </summary>
        private readonly Dictionary<string, List<Device>> sectorDevices = new Dictionary<string, List<Device>>();
        private readonly Random rnd = new Random();

        public MainPage() {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            // The stored unit preference is read before the switch is set, so the labels start in
            // the saved unit.
            meters = Controller.DataBase.Default.IsMeter();
            FeetsMeters.IsToggled = meters;


            InitBLE();

        }

        private void InitBLE() {
            // The first callback runs when permission is granted and hooks the BLE callbacks; the
            // second runs on refusal and shows the permission prompt.
            PermissionHelper.CheckPermission(DependencyService.Get<IBluetoothService>().GetBlePermission(), () => {
                BLE.Default.OnDeviceUpdated = (s, d) => {
                    UpdateUI(d);
                };
                BLE.Default.OnStatusChanged = (s, d) => {
                    // Any adapter state other than PoweredOn shows the notice together with the
                    // Bluetooth state switch.
                    if (d != AdapterStatus.PoweredOn) {
                        Notify.IsVisible = true;
                        BluetoothState.IsVisible = true;
                    }
                    else {
                        BluetoothState.IsVisible = false;
                        // BluetoothState was hidden on the line before, so this test passes and
                        // the notice is hidden once the adapter is on.
                        if (!BluetoothPermission.IsVisible || !BluetoothState.IsVisible) {
                            Notify.IsVisible = false;
                        }
                    }

                };
            }, () => {
                Notify.IsVisible = true;
                BluetoothPermission.IsVisible = true;
            });


        }

        protected override void OnAppearing() {
            LogUtil.Log("OnAppearing pageActive", pageIsActive);
            base.OnAppearing();

            pageIsActive = true;
            // redrawTimer works as a generation counter: each appearance captures a new number,
            // and an older timer stops at its next tick because its number no longer matches.
            var timer = ++redrawTimer;
            // The timer keeps running until OnDisappearing clears pageIsActive, or a later
            // OnAppearing starts a newer one. While the app is hidden, each tick skips the
            // database read and the redraw but still keeps the timer alive.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(2), () => {
                // While the app is hidden, the tick skips the database read and redraw but keeps
                // the same keep-alive result.
                if (!App.IsAppVisible) {
                    return pageIsActive && timer == redrawTimer;
                }

                LogUtil.Log("Redraw radar {0}", pageIsActive);

                UpdateContact(DataBase.Default.GetContactForToday(), DataBase.Default.GetContactThisWeek());
                Devices.InvalidateSurface();

                return pageIsActive && timer == redrawTimer;
            });

            LogUtil.Log("OnAppearing pageActive", pageIsActive);
        }

        protected override void OnDisappearing() {
            LogUtil.Log("OnDisappearing pageActive", pageIsActive);
            base.OnDisappearing();
            // Clearing the flag makes the running timer return false on its next tick, which stops
            // it.
            pageIsActive = false;
            LogUtil.Log("OnDisappearing pageActive", pageIsActive);
        }

        private void UpdateUI(IReadOnlyList<Device> devices) {
            ProcessDevice(devices);
        }

        /// <summary>
        /// Canvas centre in pixels from the last paint; ProcessDevice also reads it to place
        /// devices.
        /// </summary>
        private int cx;
        private int cy;

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args) {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            // Clear canvas 
            canvas.Clear();
            // A change of centre (a resize) forces InitPaint to rebuild the paints, because the
            // radial gradients are fixed to the old centre.
            initPaint |= cx != info.Width / 2 || cy != info.Height / 2;
            cx = info.Width / 2;
            cy = info.Height / 2;

            InitPaint();

            // Example: a 1080×1920 surface uses the width, so the scale is 1080/1040 ≈ 1.04 and
            // the 520 radius circle just fills the width.
            var scale = info.Width > info.Height ? info.Height / MAIN_DIAMETER : info.Width / MAIN_DIAMETER;
            canvas.Scale(scale, scale, cx, cy);

            // Order sets stacking: gradients first, then the user disc over them, dashed rings and
            // labels, and devices on top.
            DrawMainCircle(canvas);
            DrawSecondCircle(canvas);
            DrawUserCircle(canvas);
            DrawSupport(canvas);
            DrawDevice(canvas);
        }

        bool initPaint = true;
        private void InitPaint() {
            // Paints, shaders and the SVG are created on the first paint and again whenever the
            // centre moves, so the gradients stay centred; otherwise they are reused.
            if (initPaint) {
                mainCirclePaint = new SKPaint {
                    Shader = SKShader.CreateRadialGradient(new SKPoint(cx, cy), MAIN_CIRCLE_RADIUS, new SKColor[] {
                                        Color.FromHex("#FEFEFE").ToSKColor(),
                                        Color.FromHex("#00FF85").ToSKColor(),
                }, SKShaderTileMode.Clamp),
                    Style = SKPaintStyle.Fill,
                    IsAntialias = true
                };
                secondCirclePaint = new SKPaint {
                    Shader = SKShader.CreateRadialGradient(new SKPoint(cx, cy), SECOND_CIRCLE_RADIUS, new SKColor[] {
                                        Color.FromHex("#FF0000").ToSKColor(),
                                        Color.FromHex("#FAFF00").ToSKColor(),
                }, SKShaderTileMode.Clamp),
                    Style = SKPaintStyle.Fill,
                    IsAntialias = true
                };

                userCirclePaint = new SKPaint {
                    Style = SKPaintStyle.Fill,
                    Color = SKColors.White,
                    IsAntialias = true
                };

                dashCirclePaint = new SKPaint {
                    Color = Color.FromHex("#808080").ToSKColor(),
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 1,
                    PathEffect = SKPathEffect.CreateDash(new float[] { 25, 25 }, 25),
                    IsAntialias = true
                };

                deviceCirclePaint = new SKPaint {
                    Style = SKPaintStyle.Fill,
                    Color = SKColors.Black,
                    TextSize = 64,
                    IsAntialias = true
                };


                deviceClusterCirclePaint = new SKPaint {
                    Style = SKPaintStyle.Fill,
                    Color = SKColors.White,
                    IsAntialias = true
                };

                deviceClusterBorderPaint = new SKPaint {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Black,
                    StrokeWidth = 5,
                    IsAntialias = true
                };

                textPaint = new SKPaint {
                    Color = Color.FromHex("#414141").ToSKColor(),
                    TextSize = 32,
                    IsAntialias = true
                };

                textClusterPaint = new SKPaint {
                    Color = SKColors.Black,
                    TextSize = 64,
                    IsAntialias = true
                };

                userPicture = new SKSvg(new SKSize(150, 150));

                // The SVG comes from an embedded resource and is loaded only when paints are
                // rebuilt.
                using (var stream = GetType().Assembly.GetManifestResourceStream("HumanRadar.Assets.human.svg"))
                    userPicture.Load(stream);

                initPaint = false;
            }

        }

        private void DrawMainCircle(SKCanvas canvas) {
            canvas.DrawCircle(cx, cy, MAIN_CIRCLE_RADIUS, mainCirclePaint);
        }

        private void DrawSecondCircle(SKCanvas canvas) {
            canvas.DrawCircle(cx, cy, SECOND_CIRCLE_RADIUS, secondCirclePaint);
        }

        private void DrawUserCircle(SKCanvas canvas) {
            canvas.DrawCircle(cx, cy, USER_CIRCLE_RADIUS, userCirclePaint);
            // The picture is 150 units wide, so the 75 offset centres it horizontally on the user
            // disc.
            canvas.DrawPicture(userPicture.Picture, cx - 75, cy - 50);
        }

        private void DrawSupport(SKCanvas canvas) {
            DrawDash(canvas);
            DrawText(canvas);
        }

        private void DrawDash(SKCanvas canvas) {
            using (SKPath path = new SKPath()) {
                // Both dashed rings go into one path so a single DrawPath call strokes them with
                // the same dash pattern.
                path.AddCircle(cx, cy, MAIN_DASH_RADIUS, SKPathDirection.Clockwise);
                path.AddCircle(cx, cy, SECOND_CIRCLE_RADIUS, SKPathDirection.Clockwise);
                canvas.DrawPath(path, dashCirclePaint);
            }
        }

        private void DrawText(SKCanvas canvas) {
            if (meters) {
                // Labels sit below the centre, one per band: y+200 lies inside the 260 ring, y+340
                // between 260 and 390, and y+460 between 390 and 520. The x offsets roughly centre
                // each string.
                canvas.DrawText(AppResources.UpTo2m, cx - 60, cy + 200, textPaint);
                canvas.DrawText(AppResources.To6m, cx - 45, cy + 340, textPaint);
                canvas.DrawText(AppResources.More8m, cx - 95, cy + 460, textPaint);
            }
            else {
                canvas.DrawText(AppResources.UpTo6ft, cx - 60, cy + 200, textPaint);
                canvas.DrawText(AppResources.To19ft, cx - 55, cy + 340, textPaint);
                canvas.DrawText(AppResources.More26ft, cx - 105, cy + 460, textPaint);
            }
        }

        private void DrawDevice(SKCanvas canvas) {
            foreach (var kvp in sectorDevices) {
                // A group of two or more is drawn once, at its first device's position, as a
                // bordered white disc holding the count. Each list holds at least one device
                // because it is created with one.
                if (kvp.Value.Count > 1) {
                    var x = (float)kvp.Value[0].Draw.X;
                    var y = (float)kvp.Value[0].Draw.Y;
                    canvas.DrawCircle(x, y, DEVICE_CLUSTER_CIRCLE_RADIUS, deviceClusterCirclePaint);
                    canvas.DrawCircle(x, y, DEVICE_CLUSTER_CIRCLE_RADIUS, deviceClusterBorderPaint);
                    // The count is shifted left by half the cluster radius and its baseline
                    // lowered by the dot radius so it sits near the disc centre.
                    canvas.DrawText($"{kvp.Value.Count}", x - DEVICE_CLUSTER_CIRCLE_RADIUS / 2, y + DEVICE_CIRCLE_RADIUS, textClusterPaint);
                }
                else {
                    var x = (float)kvp.Value[0].Draw.X;
                    var y = (float)kvp.Value[0].Draw.Y;
                    // A lone device is a plain black dot at its own position.
                    canvas.DrawCircle(x, y, DEVICE_CIRCLE_RADIUS, deviceCirclePaint);

                }
            }
        }

        private void ProcessDevice(IReadOnlyList<Device> devices) {
            // Devices missing from this update disappear from the radar because the groups are
            // rebuilt from the given list only.
            sectorDevices.Clear();
            foreach (var device in devices) {
                // Distances are clamped to at least 1.5 m. The render radius is 520·√min(d/10, 1),
                // which spreads near devices outward. Example: 2.5 m gives √0.25 = 0.5, so radius
                // 260 on the inner circle edge; 10 m or more lands on the outer edge.
                var distance = Math.Max(1.5, device.Data.Meter);
                var renderDistance = MAIN_CIRCLE_RADIUS * Math.Sqrt(Math.Min(distance / 10, 1));

                // A new device gets a random angle and a sector taken from it once. Later updates
                // keep both, so the dot moves only along its ray.
                if (device.Draw == null) {
                    double angle = rnd.NextDouble() * 2 * Math.PI;
                    var x = cx + renderDistance * Math.Cos(angle);
                    var y = cy + renderDistance * Math.Sin(angle);
                    device.Draw = new DeviceDraw {
                        X = x,
                        Y = y,
                        Angle = angle,
                        Sector = SectorFromAngle(angle),
                        Distance = DistanceFromAccuracy(distance)
                    };
                }
                else {
                    device.Draw.X = cx + renderDistance * Math.Cos(device.Draw.Angle);
                    device.Draw.Y = cy + renderDistance * Math.Sin(device.Draw.Angle);
                    // Only the position and distance band are recomputed, so a device can change
                    // group by band but never by sector.
                    device.Draw.Distance = DistanceFromAccuracy(distance);
                }

                // Example key: sector 3 and band 2 give "[3:2]".
                var key = "[" + device.Draw.Sector.ToString() + ":" + device.Draw.Distance.ToString() + "]";

                if (sectorDevices.ContainsKey(key)) {
                    sectorDevices[key].Add(device);
                }
                else {
                    sectorDevices.Add(key, new List<Device>() { device });
                }
            }
        }

        private int SectorFromAngle(double radians) {
            // Converts the angle to degrees, divides by 45 and truncates, then adds one. Since
            // NextDouble is below 1, the angle is under 2π and the result is 1 to 8. Example: 100°
            // → 2.22 → 2 → sector 3.
            return (int)((radians * 180 / Math.PI) / 45) + 1;
        }

        private int DistanceFromAccuracy(double accuracy) {

            // Bands are 1 for (0, 2), 2 for [2, 6) and 3 for everything else, including zero and
            // negatives. Because callers clamp to 1.5 m, a reading of 1.5–2 m falls in band 1.
            if (accuracy > 0 && accuracy < 2) {
                return 1;
            }
            else if (accuracy >= 2 && accuracy < 6) {
                return 2;
            }
            else {
                return 3;
            }

        }

        private void UpdateContact(int today, int week) {
            ContactsToday.Text = today.ToString();
            ContactsWeek.Text = week.ToString();
        }

        private void OnToggled(object sender, ToggledEventArgs e) {
            // The new unit is saved right away, but the labels change only at the next paint, such
            // as the next timer tick.
            meters = e.Value;
            Controller.DataBase.Default.SaveMeter(meters);
        }

        private void OnBluetoothPermissionToggled(object sender, ToggledEventArgs e) {
            // Runs the permission check again and, if granted, re-hooks the BLE callbacks.
            InitBLE();
        }

        private void OnBluetoothStateToggled(object sender, ToggledEventArgs e) {
            // Switching Bluetooth is left to the platform service; the state switch is hidden
            // again through OnStatusChanged once the adapter reports PoweredOn.
            DependencyService.Get<IBluetoothService>().SwitchBluetooth();
        }

        private async void OnLeftSwipe(object sender, SwipedEventArgs e) {
            // The swipe and the alarm button both push a fresh SecondPage each time.
            await Navigation.PushAsync(new SecondPage());
        }

        private async void OnAlarmClicked(object sender, EventArgs e) {
            await Navigation.PushAsync(new SecondPage());
        }
    }
}
