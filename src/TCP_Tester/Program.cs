/*
 * Runs one TCP probe from the command line. It reads the address, port and optional timeout from
 * the arguments, builds the plugin's options and scanner, then starts the scan and ticks it on
 * this thread every 100 ms until the completion callback fires.
 */
using Sysavik.NetViewer.Plugins.API;
using System;
using System.Threading;

namespace Sysavik.NetViewer.Plugins.TCP;

// Stands in for NetViewer, the host: runs one TCP scan through the plugin.
public static class Program
{
    private sealed class ArgsLoader(string[] args) : IOptionsLoader
    {
        public int GetInt(string name, int defaultValue)
        {
            // "Port" reads args[1] and "TimeoutSec" reads args[2]. Any other name maps to
            // args.Length, which is out of range, so it gets the default, as does a missing third
            // argument; int.Parse throws on non-numeric text.
            int index = name == "Port" ? 1 : name == "TimeoutSec" ? 2 : args.Length;
            return index < args.Length ? int.Parse(args[index]) : defaultValue;
        }
    }

    public static void Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: TCP_Tester <address> <port> [timeoutSec]");
            return;
        }

        var plugin = new TcpPlugin();
        ScannerOptions options = plugin.LoadOptions(new ArgsLoader(args));
        using var done = new ManualResetEventSlim();
        Scanner scanner = plugin.CreateScanner(args[0], new Login(), null, options, (result, elapsed, info, userObject) =>
        {
            Console.WriteLine($"{plugin.Name} {args[0]}: {result} {info}");
            done.Set();
        }, null);
        scanner.Start();
        // The loop has no limit of its own and ends only once the callback sets done.
        while (!done.Wait(100))
        {
            scanner.Tick();
        }
    }
}
