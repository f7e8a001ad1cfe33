// Stand-ins for the Android head's Hardware and BluetoothService (HumanRadar.Droid), which need
// the Android SDK: this machine's name, Android's permission dialog on standard input, and the
// stand-in radio's switch.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using HumanRadar.Controller;
using HumanRadar.Utils;
using Plugin.BluetoothLE;
using Xamarin.Essentials;

namespace HumanRadar.AndroidHost
{
    public class DesktopHardware : IHardware
    {
        public string GetUniqueIdentifier()
        {
            return System.Environment.MachineName;
        }
    }

    public class DesktopBluetoothService : IBluetoothService
    {
        readonly Adapter radio;
        readonly Input input;
        readonly TextWriter screen;
        bool granted;

        public DesktopBluetoothService(Adapter radio, Input input, TextWriter screen)
        {
            this.radio = radio;
            this.input = input;
            this.screen = screen;
        }

        public Permissions.BasePlatformPermission GetBlePermission()
        {
            return new DialogPermission(this);
        }

        public void SwitchBluetooth()
        {
            radio.SwitchOn();
        }

        /// <summary>
        /// Asks on the screen and takes the next input line as the answer; a grant holds for the
        /// rest of the run.
        /// </summary>
        class DialogPermission : Permissions.BasePlatformPermission
        {
            readonly DesktopBluetoothService service;

            public DialogPermission(DesktopBluetoothService service)
            {
                this.service = service;
            }

            public override Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(service.granted ? PermissionStatus.Granted : PermissionStatus.Denied);
            }

            public override async Task<PermissionStatus> RequestAsync()
            {
                service.screen.WriteLine("Allow Human Radar to use this device's location? (y/n)");
                var answer = await service.input.Next();
                service.granted = answer?.Trim().ToLowerInvariant() == "y";
                return await CheckStatusAsync();
            }
        }
    }

    /// <summary>
    /// The lines of standard input, handed out in order to whoever asks first: the command reader
    /// or the permission dialog. Used on the main loop only.
    /// </summary>
    public class Input
    {
        readonly Queue<string> lines = new Queue<string>();
        readonly Queue<TaskCompletionSource<string>> readers = new Queue<TaskCompletionSource<string>>();
        bool ended;

        /// <summary>
        /// Hands on one line; null ends the input.
        /// </summary>
        public void Deliver(string line)
        {
            ended = line == null;
            if (ended)
            {
                while (readers.Count > 0)
                {
                    readers.Dequeue().SetResult(null);
                }
            }
            else if (readers.Count > 0)
            {
                readers.Dequeue().SetResult(line);
            }
            else
            {
                lines.Enqueue(line);
            }
        }

        public Task<string> Next()
        {
            if (lines.Count > 0 || ended)
            {
                return Task.FromResult(lines.Count > 0 ? lines.Dequeue() : null);
            }
            var reader = new TaskCompletionSource<string>();
            readers.Enqueue(reader);
            return reader.Task;
        }
    }
}
