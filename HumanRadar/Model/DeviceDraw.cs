using System;

namespace HumanRadar.Model
{
    /// <summary>
    /// Screen placement of a device on the radar, kept only in memory.
    /// </summary>
    public class DeviceDraw
    {
        /// <summary>
        /// Координата X в дюймах
        /// </summary>
        public Double X { get; set; }

        /// <summary>
        /// Координата Y в дюймах
        /// </summary>
        public Double Y { get; set; }

        /// <summary>
        /// Угол от центра в градусах
        /// </summary>
        public Double Angle { get; set; }

        /// <summary>
        /// Сектор
        /// </summary>
        public int Sector { get; set; }

        /// <summary>
        /// Дистанция от центра в дюймах
        /// </summary>
        public int Distance { get; set; }
    }
}
