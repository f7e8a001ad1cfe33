// Stand-in for Android: starts the app on this machine. Arguments: the scan file that the
// stand-in radio hears, and --bluetooth-off to start with the radio off. Commands come on
// standard input, the screen goes to standard output, and the app's log lines to standard error.
using System;
using System.Linq;
using System.Threading;

namespace HumanRadar.AndroidHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            var host = new Host(args.FirstOrDefault(a => !a.StartsWith("--")), args.Contains("--bluetooth-off"), screen);

            new Thread(() =>
            {
                string line;
                do
                {
                    line = Console.In.ReadLine();
                    var delivered = line;
                    host.Loop.Post(TimeSpan.Zero, () => host.Input.Deliver(delivered));
                }
                while (line != null);
            }) { IsBackground = true }.Start();

            host.Start();
            var commands = host.ReadCommands();
            host.Loop.RunUntil(() => commands.IsCompleted, Timeout.InfiniteTimeSpan);
            if (commands.IsCompleted)
            {
                commands.GetAwaiter().GetResult();
            }
        }
    }
}
