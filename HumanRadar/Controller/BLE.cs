/*
 * Scans for Bluetooth LE devices, keeps a live table of those heard recently, and records close
 * ones as contacts. The singleton's constructor subscribes to adapter status changes and to the
 * adapter becoming ready. When the adapter is ready, it restarts scanning, starts a one-second
 * timer and schedules advertising of the service UUID. Each scan result updates the devices
 * dictionary on the main thread and raises OnDeviceUpdated with a snapshot. Each tick drops
 * devices unheard for ten seconds, then passes those estimated under two meters to
 * DataBase.Default.
 */
using Plugin.BluetoothLE;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Reactive.Linq;
using System.Threading.Tasks;
using HumanRadar.Utils;
using HumanRadar.Model;
using Device = HumanRadar.Model.Device;

namespace HumanRadar.Controller
{
    public class BLE
    {
        private static BLE _Default;

        /// <summary>
        /// Placed in the service UUID list of the advertisement that InitAdvertiser starts.
        /// </summary>
        private static Guid HUMAN_RADAR_SERVICE_UUID = Guid.Parse("62dc2533-664f-4157-b09d-1c5e4b25373d");

        public EventHandler<AdapterStatus> OnStatusChanged;
        public EventHandler<IReadOnlyList<Device>> OnDeviceUpdated;      

        public static BLE Default => _Default ?? (_Default = new BLE());

        /// <summary>
        /// Keyed by the scanned peripheral's Uuid, one entry per device; filled by WhenScanned and
        /// pruned by CheckLifeDevice.
        /// </summary>
        readonly Dictionary<Guid, Device> devices = new Dictionary<Guid, Device>();

        public BLE()
        {
            LogUtil.Log("Start BLE at {0}, {1}", DependencyService.Get<IHardware>().GetUniqueIdentifier(), DateTime.UtcNow);

            CrossBleAdapter.Current.WhenStatusChanged().Subscribe(state =>
            {
                LogUtil.Log("Adapter status changed: {0}", state);
                OnStatusChanged?.Invoke(this, state);
            });

            CrossBleAdapter.Current
                .WhenReady()
                .Subscribe(WhenReady);
        }

        private void WhenReady(IAdapter adapter)
        {
            LogUtil.Log("Adapter ready to scan");
            if (adapter.IsScanning)
            {
                LogUtil.Log("Adapter is scaning stop scan");
                adapter.StopScan();
            }

            var config = new ScanConfig
            {
                ScanType = BleScanType.Balanced
            };

            // Scan results may come on the radio's own thread; they are handled on the main thread,
            // where the one-second timer also reads and removes devices.
            adapter.Scan(config)
                .Subscribe(scan => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => WhenScanned(scan)));

            TimerLifeAndContact();
            InitAdvertiser();
        }

        private void TimerLifeAndContact()
        {
            // Returning true keeps the timer repeating; expiry runs before the contact check, so
            // stale devices are not saved.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                LogUtil.Log("Check life and contact");
                CheckLifeDevice();
                CheckContact();
                return true;
            });
        }

        private void InitAdvertiser()
        {
            // Returning false makes this fire once, ten seconds after ready; Start runs on a
            // background task, where an exception from it is caught.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                Task.Factory.StartNew(() =>
                {
                    LogUtil.Log("Init Advertiser");
                    try
                    {
                        CrossBleAdapter.Current.Advertiser.Start(new Plugin.BluetoothLE.Server.AdvertisementData
                        {
                            LocalName = "Human Radar " + Xamarin.Essentials.DeviceInfo.Name,
                            ServiceUuids = { HUMAN_RADAR_SERVICE_UUID }
                        });
                        return false;
                    }
                    catch
                    {
                        return true;
                    }
                });
                return false;
            });
        }

        private void WhenScanned(IScanResult scan)
        {
            // A new device starts with one reading; DeviceData then accepts at most one per
            // second, so bursts of results add nothing.
            if (!devices.ContainsKey(scan.Device.Uuid))
            {
                LogUtil.Log("Add device {0}", scan.Device.Uuid);
                var data = new DeviceData();
                data.Add(scan.Rssi);
                devices.Add(scan.Device.Uuid, new Device
                {
                    Id = scan.Device.Uuid,
                    Name = scan.Device.Name,
                    Data = data,
                    LastUpdate = DateTime.UtcNow
                });
            }
            else
            {
                var device = devices[scan.Device.Uuid];                
                device.Name = scan.Device.Name;
                device.Data.Add(scan.Rssi);
                device.LastUpdate = DateTime.UtcNow;
            }
            // Handlers get a copied list, so later adds or removes don't change it, though the
            // Device objects are shared.
            OnDeviceUpdated?.Invoke(this, new List<Device>(devices.Values));            
        }

        private void CheckContact()
        {
            foreach (var data in devices.Values)
            {
                var meter = data.Data.MeterFullSize;
                // MeterFullSize is NaN until five readings are stored, and NaN fails the under-two
                // test, so only full buffers can yield a contact.
                if (meter != Double.NaN && meter < 2)
                {
                    DataBase.Default.SaveContact(new Contact()
                    {
                        Device = data.Id,
                        Meter = meter,
                        Name = data.Name,
                        Date = DateTime.UtcNow
                    });
                }
            }
        }

        private void CheckLifeDevice()
        {
            // Ids are collected first because removing from a dictionary while enumerating it
            // throws.
            List<Guid> remove = new List<Guid>();
            foreach (var device in devices.Values)
            {
                // Example: a device last heard at 12:00:00 survives through 12:00:10 and goes on
                // the first tick after.
                if (device.LastUpdate + TimeSpan.FromSeconds(10) < DateTime.UtcNow)
                {
                    remove.Add(device.Id);
                }
            }
            foreach (var id in remove)
            {
                devices.Remove(id);
            }
            if (remove.Count > 0)
            {
                OnDeviceUpdated?.Invoke(this, new List<Device>(devices.Values));
            }
        }
    }
}
