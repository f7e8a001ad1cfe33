/*
 * Gives shared code the Bluetooth permission set and a way to switch on the default Bluetooth
 * adapter.
 */
using HumanRadar.Utils;
using static Xamarin.Essentials.Permissions;
namespace HumanRadar.Droid
{
    public class BluetoothService : IBluetoothService
    {
        public BasePlatformPermission GetBlePermission()
        {
            return new BlePlatformPermission();
        }

        public void SwitchBluetooth()
        {
            var bluetooth= Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            // A device without Bluetooth has no default adapter, so null skips the call.
            if (bluetooth != null && !bluetooth.IsEnabled)
            {
                bluetooth.Enable();
            }
        }
    }
}
