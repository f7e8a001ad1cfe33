/*
 * Checks DataBase on its own, without the app. Each test gets a new DataBaseTests instance, so the
 * constructor gives every test a fresh home folder and its own DataBase rather than the shared
 * Default one. Save stores one contact at 1 m for a given device and time.
 */
using System;
using System.Linq;
using HumanRadar.Controller;
using HumanRadar.Model;
using Xunit;

namespace HumanRadar.Tests
{
    public class DataBaseTests
    {
        readonly DataBase db;

        public DataBaseTests()
        {
            Phone.NewHome();
            db = new DataBase();
        }

        Contact Save(Guid device, DateTime date)
        {
            var contact = new Contact { Device = device, Date = date, Meter = 1 };
            db.SaveContact(contact);
            return contact;
        }

        [Fact]
        public void KeepsOneContactPerDevicePerUtcDay()
        {
            // Yesterday's 23:59:59.5 and 12:00 fall on the same UTC day for one device and keep
            // one contact. Today's midnight adds a second, and another device adds a third, giving
            // 3.
            var yesterday = DateTime.UtcNow.Date.AddDays(-1);
            var device = Guid.NewGuid();
            // The day's last half second still belongs to that day.
            Save(device, yesterday.AddHours(23).AddMinutes(59).AddSeconds(59.5));
            Save(device, yesterday.AddHours(12));
            Save(device, yesterday.AddDays(1));
            Save(Guid.NewGuid(), yesterday.AddHours(12));

            Assert.Equal(3, db.GetContactForTwoDay().Count);
        }

        [Fact]
        public void CountsTodayAndThisWeek()
        {
            var today = DateTime.UtcNow.Date;
            // Today and today plus 1 hour make 2 for today. Adding -1 and -6 days gives 4 for the
            // week. The -7 day and tomorrow fall outside both counts.
            foreach (var date in new[] { today, today.AddHours(1), today.AddDays(-1), today.AddDays(-6), today.AddDays(-7), today.AddDays(1) })
            {
                Save(Guid.NewGuid(), date);
            }

            Assert.Equal(2, db.GetContactForToday());
            Assert.Equal(4, db.GetContactThisWeek());
        }

        [Fact]
        public void ListsYesterdayAndTodayNewestFirst()
        {
            var today = DateTime.UtcNow.Date;
            var older = Save(Guid.NewGuid(), today.AddDays(-1));
            var newer = Save(Guid.NewGuid(), today);
            // The contact from two days ago falls outside the listed span.
            Save(Guid.NewGuid(), today.AddDays(-2));

            Assert.Equal(new[] { newer.Id, older.Id }, db.GetContactForTwoDay().Select(c => c.Id));
        }

        [Fact]
        public void IsMeterUntilSavedOtherwise()
        {
            // A new database with nothing saved reports meters.
            Assert.True(db.IsMeter());
            db.SaveMeter(false);
            Assert.False(db.IsMeter());
            db.SaveMeter(true);
            Assert.True(db.IsMeter());
        }
    }
}
