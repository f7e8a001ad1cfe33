using System;

namespace HumanRadar.Model
{
    /// <summary>
    /// Only Id, Name and LastUpdate are stored; the scan data lives in memory only.
    /// </summary>
    [SQLite.Table("Device")]
    public class Device
    {
        /// <summary>
        /// Bluetooth device UUID, the same key BLE uses for its in-memory dictionary.
        /// </summary>
        [SQLite.PrimaryKey]
        public Guid Id { get; set; }
        public String Name { get; set; }

        /// <summary>
        /// Not save to DB
        /// </summary>
        [SQLite.Ignore]
        public DeviceData Data { get; set; }

        /// <summary>
        /// Not save to DB
        /// </summary>
        [SQLite.Ignore]
        public DeviceDraw Draw { get; set; }

        /// <summary>
        /// Last bluetooth update
        /// </summary>
        public DateTime LastUpdate { get; set; }
    }
}
