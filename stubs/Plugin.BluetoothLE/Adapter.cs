// Stand-in for the phone's Bluetooth radio behind Plugin.BluetoothLE (not served here). It hears
// only what its scan file says: every line "UUID RSSI [name]" is one scan result, and the file is
// read again once a second while scanning, so editing it moves, adds or silences devices. Status
// and scan results come through the SynchronizationContext of the thread that made it, where
// there is one, as Android's Bluetooth callbacks come on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace Plugin.BluetoothLE
{
    public class Adapter : IAdapter, IAdvertiser
    {
        readonly string scanFile;
        readonly SynchronizationContext context;
        readonly BehaviorSubject<AdapterStatus> status;
        readonly SerialDisposable scan = new SerialDisposable();

        public Adapter(string scanFile, bool on)
        {
            this.scanFile = scanFile;
            context = SynchronizationContext.Current;
            status = new BehaviorSubject<AdapterStatus>(on ? AdapterStatus.PoweredOn : AdapterStatus.PoweredOff);
        }

        public bool IsScanning { get; private set; }

        public IAdvertiser Advertiser => this;

        /// <summary>
        /// What this phone advertises, as Advertiser.Start was last given it.
        /// </summary>
        public Server.AdvertisementData Advertised { get; private set; }

        public void Start(Server.AdvertisementData data)
        {
            Advertised = data;
        }

        public void SwitchOn()
        {
            status.OnNext(AdapterStatus.PoweredOn);
        }

        public IObservable<AdapterStatus> WhenStatusChanged()
        {
            return OnContext(status.DistinctUntilChanged());
        }

        public IObservable<IAdapter> WhenReady()
        {
            return OnContext(status.Where(s => s == AdapterStatus.PoweredOn).Take(1).Select(_ => (IAdapter)this));
        }

        public IObservable<IScanResult> Scan(ScanConfig config = null)
        {
            return OnContext(Observable.Create<IScanResult>(observer =>
            {
                var reading = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1))
                    .SelectMany(_ => Read())
                    .Subscribe(observer);
                scan.Disposable = reading;
                IsScanning = true;
                return reading;
            }));
        }

        public void StopScan()
        {
            scan.Disposable = null;
            IsScanning = false;
        }

        IObservable<T> OnContext<T>(IObservable<T> source)
        {
            return context == null ? source : source.ObserveOn(context);
        }

        List<IScanResult> Read()
        {
            var results = new List<IScanResult>();
            if (!File.Exists(scanFile))
            {
                return results;
            }
            foreach (var line in File.ReadAllLines(scanFile))
            {
                var parts = line.Trim().Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2 && Guid.TryParse(parts[0], out var uuid) && int.TryParse(parts[1], out var rssi))
                {
                    results.Add(new Result { Uuid = uuid, Rssi = rssi, Name = parts.Length > 2 ? parts[2].Trim() : null });
                }
            }
            return results;
        }

        class Result : IScanResult, IDevice
        {
            public IDevice Device => this;
            public int Rssi { get; set; }
            public Guid Uuid { get; set; }
            public string Name { get; set; }
        }
    }
}
