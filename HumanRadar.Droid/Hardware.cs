using HumanRadar.Controller;
namespace HumanRadar.Droid
{
    public class Hardware : IHardware
    {
        public string GetUniqueIdentifier()
        {
            // Returns the Android ID, which current Android versions keep per device, user and app
            // signing key; they withhold the hardware serial from ordinary apps.
            return Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }
    }
}
