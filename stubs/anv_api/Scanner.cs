// Stand-in for NetViewer's plugin API (anv_api), which cannot be had here: the scanners' base classes.
using System;
using System.Net;
using System.Net.Sockets;

namespace Sysavik.NetViewer.Plugins.API;

public abstract class Scanner
{
    private readonly ScanCompletedCallback? callback;
    private readonly object? userObject;

    protected Scanner(string address, ScanCompletedCallback? callback, object? userObject)
    {
        Address = address;
        this.callback = callback;
        this.userObject = userObject;
    }

    public string Address { get; }

    public abstract void Start();

    public virtual void Tick()
    {
    }

    protected void OnSucceeded(long elapsed, string? info)
    {
        callback?.Invoke(ErrorCode.OK, elapsed, info, userObject);
    }

    protected void OnError(ErrorCode code, Exception? ex = null)
    {
        callback?.Invoke(code, 0, ex?.Message, userObject);
    }
}

public abstract class SocketScanner : Scanner
{
    protected SocketScanner(string address, SocketOptions options, ScanCompletedCallback? callback, object? userObject)
        : base(address, callback, userObject)
    {
        Options = options;
    }

    protected SocketOptions Options { get; }

    protected int Port => Options.Port;

    public override void Start()
    {
        try
        {
            OnAddressResolved(Dns.GetHostAddresses(Address));
        }
        catch (SocketException ex)
        {
            OnError(GetSocketErrorCode(ex.SocketErrorCode), ex);
        }
    }

    protected abstract void OnAddressResolved(IPAddress[] ipAddresses);

    protected static ErrorCode GetSocketErrorCode(SocketError error)
    {
        return error switch
        {
            SocketError.HostNotFound or SocketError.NoData or SocketError.TryAgain => ErrorCode.HOST_NOT_FOUND,
            SocketError.ConnectionRefused => ErrorCode.CONNECTION_REFUSED,
            SocketError.TimedOut => ErrorCode.TIMEOUT,
            _ => ErrorCode.SOCKET_ERROR
        };
    }
}

public static class ScannerUtils
{
    public static void Dispose(IAsyncResult res)
    {
        res.AsyncWaitHandle.Close();
    }
}
