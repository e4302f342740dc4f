// Stand-in for NetViewer's plugin API (anv_api), which cannot be had here: the types the plugin uses.
using System.Collections.Generic;

namespace Sysavik.NetViewer.Plugins.API;

public enum ErrorCode
{
    OK,
    INVALID_PORT,
    HOST_NOT_FOUND,
    CONNECTION_REFUSED,
    TIMEOUT,
    SOCKET_ERROR,
    INTERNAL_ERROR
}

public delegate void ScanCompletedCallback(ErrorCode result, long elapsed, string? info, object? userObject);

/// <summary>The host's saved settings.</summary>
public interface IOptionsLoader
{
    int GetInt(string name, int defaultValue);
}

/// <summary>The host's credentials for a device; TCP uses none.</summary>
public class Login
{
}

public interface IPluginEditor
{
    void Init(ScannerOptions options);

    void Apply(ScannerOptions options);
}

public class ScannerOptions
{
    public ScannerOptions(IOptionsLoader loader)
    {
        TimeoutSec = loader.GetInt("TimeoutSec", 5);
    }

    public int TimeoutSec { get; set; }
}

public class SocketOptions : ScannerOptions
{
    public SocketOptions(IOptionsLoader loader) : base(loader)
    {
        Port = loader.GetInt("Port", 80);
    }

    public int Port { get; set; }
}

public abstract class Plugin
{
    public abstract string Name { get; }

    public abstract ScannerOptions LoadOptions(IOptionsLoader loader);

    public abstract Scanner CreateScanner(string address, Login login, Dictionary<string, string>? attributes,
        ScannerOptions options, ScanCompletedCallback? callback, object? userObject);

    public abstract IEnumerable<IPluginEditor> GetEditors();
}
