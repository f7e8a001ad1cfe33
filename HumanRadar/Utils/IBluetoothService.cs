/*
 * Platform hook giving the Bluetooth permission object and a SwitchBluetooth action.
 */
using Xamarin.Essentials;

namespace HumanRadar.Utils
{
    public interface IBluetoothService
    {
        Permissions.BasePlatformPermission GetBlePermission();
        void SwitchBluetooth();
    }
}
