// Stand-in for the Plugin.BluetoothLE package (not served here): the types the app calls, and no
// others.
using System;
using System.Collections.Generic;

namespace Plugin.BluetoothLE
{
    public static class CrossBleAdapter
    {
        /// <summary>
        /// The radio; the program that runs the app makes it and sets it here.
        /// </summary>
        public static IAdapter Current { get; set; }
    }

    public interface IAdapter
    {
        bool IsScanning { get; }
        IAdvertiser Advertiser { get; }
        IObservable<AdapterStatus> WhenStatusChanged();
        IObservable<IAdapter> WhenReady();
        IObservable<IScanResult> Scan(ScanConfig config = null);
        void StopScan();
    }

    public interface IAdvertiser
    {
        void Start(Server.AdvertisementData data);
    }

    public interface IDevice
    {
        Guid Uuid { get; }
        string Name { get; }
    }

    public interface IScanResult
    {
        IDevice Device { get; }
        int Rssi { get; }
    }

    public enum AdapterStatus
    {
        PoweredOff,
        PoweredOn
    }

    public enum BleScanType
    {
        Balanced
    }

    public class ScanConfig
    {
        public BleScanType ScanType { get; set; }
    }
}

namespace Plugin.BluetoothLE.Server
{
    public class AdvertisementData
    {
        public string LocalName { get; set; }
        public List<Guid> ServiceUuids { get; } = new List<Guid>();
    }
}
