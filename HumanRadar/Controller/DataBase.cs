/*
 * Stores contacts and settings in a SQLite file in the personal documents folder, with dates kept
 * as ticks. The singleton creates both tables on first use. Every public method takes one static
 * lock, so BLE's per-second contact saves and reads run one at a time. GetSetting locks again
 * inside that lock, which C# allows on the same thread. Contact queries select UTC day windows
 * ending at tomorrow's midnight.
 */
using HumanRadar.Utils;
using HumanRadar.Model;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HumanRadar.Controller
{
    public class DataBase
    {
        private static DataBase _Default;

        public static DataBase Default => _Default ?? (_Default = new DataBase());

        private readonly SQLiteConnection db;

        private static readonly object locker = new object();

        public DataBase()
        {
            LogUtil.Log("Creating database, if it doesn't already exist");
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "db_human_radar.db3");
            db = new SQLiteConnection(path, storeDateTimeAsTicks: true);
            db.CreateTable<Contact>();
            db.CreateTable<Setting>();
        }

        /// <summary>
        /// Keeps at most one contact per device per UTC day; BLE calls this every second for each
        /// near device, so only the day's first close reading is stored.
        /// </summary>
        public void SaveContact(Contact contact)
        {
            lock (locker)
            {
                var start = contact.Date.Date;
                // The day window ends at the next midnight, which it excludes.
                var end = start.AddDays(1);

                if (db.Table<Contact>().Where(s => 
                s.Date >= start &&
                s.Date < end &&
                s.Device == contact.Device).Count() == 0)
                {
                    db.Insert(contact);
                }
            }
        }

        public int GetContactForToday()
        {
            lock (locker)
            {
                var start = DateTime.UtcNow.Date;
                var end = DateTime.UtcNow.Date.AddDays(1);
                return db.Table<Contact>().Where(s =>
                s.Date >= start &&
                s.Date < end).Count();
            }            
        }

        public int GetContactThisWeek()
        {
            lock (locker)
            {
                // Six days back plus today is seven days; e.g. on the 10th the window runs from
                // the 4th 00:00 up to the 11th 00:00.
                var start = DateTime.UtcNow.Date.AddDays(-6);
                var end = DateTime.UtcNow.Date.AddDays(1);
                return db.Table<Contact>().Where(s =>
                s.Date >= start &&
                s.Date < end).Count();
            }
        }

        public List<Contact> GetContactForTwoDay()
        {
            lock (locker)
            {
                // Yesterday and today, newest first.
                var start = DateTime.UtcNow.Date.AddDays(-1);
                var end = DateTime.UtcNow.Date.AddDays(1);
                return db.Table<Contact>().Where(s =>
                s.Date >= start &&
                s.Date < end).OrderByDescending(s => s.Date).ToList();
            }
        }

        public bool IsMeter()
        {
            lock (locker)
            {
                var setting = GetSetting("Meter");
                if (setting is null)
                {
                    //Если в базе не записано то значит метрическая
                    return true;
                }

                // Parses the text SaveMeter wrote with bool.ToString, "True" or "False".
                return Boolean.Parse(setting.Value);
            }
        }

        public void SaveMeter(bool value)
        {
            lock (locker)
            {
                var setting = new Setting()
                {
                    Key = "Meter",
                    Value = value.ToString(),
                };
                SaveSetting(setting);
            }
        }

        private Setting GetSetting(String key)
        {
            lock (locker)
            {
                var table = db.Table<Setting>().Where(s => s.Key == key);
                if (table.Count() == 0)
                {
                    return null;
                }
                return table.First();
            }
        }

        public void SaveSetting(Setting item)
        {
            lock (locker)
            {
                // Key is Unique, so a second insert with the same key would fail; an existing row
                // is updated instead.
                var setting = GetSetting(item.Key);
                if (setting is null)
                {
                    db.Insert(item);
                }
                else
                {
                    // Update matches on the primary key, so the stored row's Id is copied onto the
                    // incoming item.
                    item.Id = setting.Id;
                    db.Update(item);
                }
            }
        }
    }
}
