/*
 * Plugs a TCP connect check into the viewer. It loads socket options, builds a scanner for each
 * address and offers two editors for its settings.
 */
using Sysavik.NetViewer.Plugins.API;
using System.Collections.Generic;

namespace Sysavik.NetViewer.Plugins.TCP;

public class TcpPlugin : Plugin
{
    public override string Name => "TCP";


    public override ScannerOptions LoadOptions(IOptionsLoader loader)
    {
        return new SocketOptions(loader);
    }

    public override Scanner CreateScanner(string address, Login login, Dictionary<string, string>? attributes,
        ScannerOptions options, ScanCompletedCallback? callback, object? userObject)
    {
        // The cast requires options produced by LoadOptions. Login and attributes are not passed
        // to the scanner.
        return new TcpScanner(address, (SocketOptions)options, callback, userObject);
    }

    public override IEnumerable<IPluginEditor> GetEditors()
    {
        yield return new TcpPluginEditor();
        yield return new GeneralPluginEditor();
    }
}
