/*
 * Checks the distance averaging in DeviceData and the string mode of the static LogUtil.
 */
using System;
using System.Threading;
using HumanRadar.Model;
using HumanRadar.Utils;
using Xunit;

namespace HumanRadar.Tests
{
    public class ModelTests
    {
        [Fact]
        public void DeviceDataAveragesTheLastFiveReadingsAtMostOneASecond()
        {
            var data = new DeviceData();
            // On its own, -64 gives 1.01 m. The -32 reading right after it falls in the same
            // second and so does not change the result.
            data.Add(-64);
            // A second reading within the same second is dropped.
            data.Add(-32);
            Assert.Equal(1.01, data.Meter);
            for (var i = 0; i < 3; i++)
            {
                // Sleeping 1050 ms puts each reading in a new second, so all of them count.
                Thread.Sleep(1050);
                data.Add(-70);
            }
            // With four readings the full-size value is still NaN. It becomes a number at the
            // fifth reading: -64 and four -70s give 1.68.
            Assert.True(double.IsNaN(data.MeterFullSize));

            Thread.Sleep(1050);
            data.Add(-70);
            Assert.Equal(1.68, data.MeterFullSize);

            // Once full, a new reading overwrites the oldest, the -64.
            Thread.Sleep(1050);
            data.Add(-32);
            Assert.Equal(0.78, data.MeterFullSize);
        }

        [Fact]
        public void LogUtilInStringModeGivesBackTheLinesLogged()
        {
            try
            {
                LogUtil.SetType(LogUtil.Type.String);
                LogUtil.Log("plain");
                LogUtil.Log("{0} and {1}", 1, 2);
                LogUtil.Log("{0}{1}{2}{3}", "a", "b", "c", "d");

                // LogUtil is static and may already hold earlier text, so only the ending is
                // compared. The finally block sets it back to Console for the tests that follow.
                Assert.EndsWith("plain" + Environment.NewLine + "1 and 2" + Environment.NewLine + "abcd" + Environment.NewLine, LogUtil.Get());
            }
            finally
            {
                LogUtil.SetType(LogUtil.Type.Console);
            }
        }
    }
}
