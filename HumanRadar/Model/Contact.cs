using SQLite;
using System;

namespace HumanRadar.Model
{
    /// <summary>
    /// One row per device per UTC day; DataBase.SaveContact drops repeats.
    /// </summary>
    [Table("Contacts")]
    public class Contact
    {
        [PrimaryKey, AutoIncrement]
        public Int64 Id { get; set; }
        /// <summary>
        /// Bluetooth device UUID, used together with the day to detect duplicates.
        /// </summary>
        public Guid Device { get; set; }

        /// <summary>
        /// Bluetooth Local Name
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Begin UTC
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Distance in meter from device
        /// </summary>
        public Double Meter { get; set; }
    }
}
