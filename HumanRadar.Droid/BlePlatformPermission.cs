/*
 * Lists the Android permissions the app's Bluetooth permission check requests through
 * Xamarin.Essentials: fine location and privileged Bluetooth access.
 */
using System.Collections.Generic;
using System.Linq;
using static Xamarin.Essentials.Permissions;

namespace HumanRadar.Droid
{
    public class BlePlatformPermission: BasePlatformPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                var list = new List<(string androidPermission, bool isRuntime)>();
                list.Add((Android.Manifest.Permission.AccessFineLocation, true));
                // The false flag marks this as a permission that is not requested from the user at
                // runtime.
                list.Add((Android.Manifest.Permission.BluetoothPrivileged, false));
                return list.ToArray();
            }
        }
    }
}
