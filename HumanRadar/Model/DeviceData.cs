/*
 * Keeps the last few RSSI readings of one device in a ring buffer and turns their average into a
 * distance. Add accepts at most one reading per second. Meter averages whatever is stored, while
 * MeterFullSize waits for a full buffer.
 */
using System;
using System.Collections.Generic;

namespace HumanRadar.Model
{
    public class DeviceData
    {
        List<Data> data;
        readonly int maxSize;
        /// <summary>
        /// Next slot to overwrite once full; with size 5 the sixth reading replaces slot 0, the
        /// seventh slot 1.
        /// </summary>
        int index;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first Add passes the one-second throttle.
        /// </summary>
        DateTime last;

        public DeviceData() : this(5) 
        {
        }

        public DeviceData(int size)
        {
            maxSize = size;
            this.data = new List<Data>(maxSize);
        }

        public void Add(int rssi)
        {
            if (last + TimeSpan.FromSeconds(1) > DateTime.UtcNow)
            {
                return;
            }
            if (data.Count < maxSize)
            {
                data.Add(new Data { Rssi = rssi, Meter = CalculateAccuracy(-64, rssi) });
            }
            else
            {
                if (index >= maxSize)
                {
                    index = 0;
                }
                data[index++] = new Data { Rssi = rssi, Meter = CalculateAccuracy(-64, rssi) };
            }
            last = DateTime.UtcNow;
        }

        /// <summary>
        /// Distance in meter from last scan
        /// </summary>
        public Double Meter
        {
            get
            {
                var sum = 0.0;
                foreach (var item in data)
                {
                    sum += item.Rssi;
                }
                // With no readings the average is 0.0/0, NaN, and NaN comes back.
                return CalculateAccuracy(-64, sum / data.Count);
            }
        }

        /// <summary>
        /// Distance in meter calculate from all data
        /// </summary>
        public Double MeterFullSize
        {
            get
            {
                if (data.Count < maxSize)
                {
                    return Double.NaN;
                }

                var sum = 0.0;
                foreach (var item in data)
                {
                    sum += item.Rssi;
                }
                return CalculateAccuracy(-64, sum / data.Count);
            }
        }

        private Double CalculateAccuracy(int txPower, double rssi)
        {
            if (rssi == 0)
            {
                return -1.0;
            }

            // Example: rssi -64 gives ratio 1.0 and 0.89976 + 0.111, rounded 1.01 m; -80 gives
            // 1.25, about 5.14 m; -50 gives 0.78125^10, rounded 0.08 m.
            var ratio = rssi * 1.0 / txPower;
            double distance;
            if (ratio < 1.0)
            {
                distance = Math.Pow(ratio, 10);
            }
            else
            {
                distance = 0.89976 * Math.Pow(ratio, 7.7095) + 0.111;
            }
            return Math.Round(distance, 2);
        }

        class Data
        {
            /// <summary>
            /// Signal strength RSSI in db
            /// </summary>
            public int Rssi { get; set; }

            /// <summary>
            /// Distance in meter
            /// </summary>
            public Double Meter { get; set; }
        }
    }
}
