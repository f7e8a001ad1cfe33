/*
 * Platform service resolved through DependencyService; BLE logs its identifier at startup.
 */
namespace HumanRadar.Controller
{
    public interface IHardware
    {
        string GetUniqueIdentifier();
    }
}
