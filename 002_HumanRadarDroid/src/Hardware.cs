using HumanRadar.Controller;
namespace HumanRadar.Droid
{
    public class Hardware : IHardware
    {
        public string GetUniqueIdentifier()
        {
            // Returns the hardware serial from Android.OS.Build; the value depends on the OS and
            // device.
            return Android.OS.Build.Serial;
        }
    }
}
