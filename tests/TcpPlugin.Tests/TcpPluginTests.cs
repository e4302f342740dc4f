/*
 * Runs the TCP plugin end to end against loopback listeners. Scan plays the host: a fixed loader
 * supplies the port and timeout, and the scanner is ticked until its callback reports or about 3 s
 * pass. The facts check the success message and the codes for a refused, an out-of-range and an
 * unanswered connect.
 */
using Sysavik.NetViewer.Plugins.API;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Sysavik.NetViewer.Plugins.TCP.Tests;

public class TcpPluginTests
{
    private sealed class Loader(int port, int timeoutSec) : IOptionsLoader
    {
        public int GetInt(string name, int defaultValue)
        {
            // Names other than these two get their default.
            return name == "Port" ? port : name == "TimeoutSec" ? timeoutSec : defaultValue;
        }
    }

    // The host's part: load the options, create the scanner, start it, then tick it for up to 3 s.
    private static (ErrorCode Result, string? Info) Scan(int port, int timeoutSec = 5)
    {
        var plugin = new TcpPlugin();
        ScannerOptions options = plugin.LoadOptions(new Loader(port, timeoutSec));
        using var done = new ManualResetEventSlim();
        (ErrorCode, string?) outcome = (ErrorCode.INTERNAL_ERROR, "no callback");
        Scanner scanner = plugin.CreateScanner("127.0.0.1", new Login(), null, options, (result, elapsed, info, userObject) =>
        {
            outcome = (result, info);
            done.Set();
        }, null);
        scanner.Start();
        for (int i = 0; i < 30 && !done.Wait(100); i++)
        {
            scanner.Tick();
        }
        return outcome;
    }

    private static TcpListener Listen(int backlog)
    {
        // Port 0 lets the OS pick a free port, which the callers read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start(backlog);
        return listener;
    }

    [Fact]
    public void ScanConnectsToOpenPort()
    {
        var listener = Listen(10);
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var (result, info) = Scan(port);
        listener.Stop();
        Assert.Equal(ErrorCode.OK, result);
        Assert.StartsWith("Connection established to ", info);
        Assert.Contains($":{port} in ", info);
    }

    [Fact]
    public void FailuresCarryTheirErrorCode()
    {
        var listener = Listen(10);
        int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        // Stopping the listener leaves the port closed, so the scan's connect is refused.
        listener.Stop();
        Assert.Equal(ErrorCode.CONNECTION_REFUSED, Scan(closedPort).Result);
        // 70000 is above 65535, the largest TCP port.
        Assert.Equal(ErrorCode.INVALID_PORT, Scan(70000).Result);

        // A full backlog leaves the next connect unanswered.
        var full = Listen(0);
        int fullPort = ((IPEndPoint)full.LocalEndpoint).Port;
        // This client is held open to the end of the test so that its connection fills the
        // listener's queue.
        using var first = new TcpClient("127.0.0.1", fullPort);
        Assert.Equal(ErrorCode.TIMEOUT, Scan(fullPort, 1).Result);
        full.Stop();
    }
}
