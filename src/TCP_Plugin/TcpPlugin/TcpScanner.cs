/*
 * Measures how long a TCP connect to a resolved host takes. After the base resolves the address,
 * OnAddressResolved starts an asynchronous connect and a stopwatch. ConnectCallBack then reports
 * the elapsed time or an error, and Tick, called from outside, reports a timeout. All three paths
 * share tcpClient under one lock, and Close sets it to null, so whichever path ends first closes
 * the scan and the others find null.
 */
using Sysavik.NetViewer.Plugins.API;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;


namespace Sysavik.NetViewer.Plugins.TCP;


public class TcpScanner : SocketScanner
{
    /// <summary>
    /// Null before the connect starts and after Close; the null checks in ConnectCallBack and Tick
    /// rely on this.
    /// </summary>
    private volatile TcpClient tcpClient;
    private volatile Stopwatch stopwatch;

    private readonly object locker = new();


    public TcpScanner(string address, SocketOptions options, ScanCompletedCallback callback, object userObject)
        : base(address, options, callback, userObject)
    {
    }


    protected override void OnAddressResolved(IPAddress[] ipAddresses)
    {
        // Удерживаем монопольный доступ
        lock (locker)
        {
            try
            {
                tcpClient = new TcpClient();
                stopwatch = Stopwatch.StartNew();
                // ConnectCallBack runs when the attempt ends and takes the same lock, so it cannot
                // see tcpClient or stopwatch half set.
                tcpClient.BeginConnect(ipAddresses, Port, ConnectCallBack, null);
            }
            catch (ArgumentOutOfRangeException)
            {
                // неверный номер порта
                OnError(ErrorCode.INVALID_PORT);
                Close();

            }
            catch (SocketException ex)
            {
                var result = GetSocketErrorCode(ex.SocketErrorCode);
                OnError(result, ex);
                Close();
            }
            catch (Exception ex)
            {
                OnError(ErrorCode.INTERNAL_ERROR, ex);
                Close();
            }
        }
    }

    private void ConnectCallBack(IAsyncResult res)
    {
        // удерживаем монопольный доступ
        lock (locker)
        {
            if (tcpClient == null)
            {
                // Возникла ошибка таймаута. Закрывать не вызывая EndXXXX
                ScannerUtils.Dispose(res);
                return;
            }

            try
            {
                // завершаем операцию асинхронного соединения
                stopwatch.Stop();
                // Elapsed is taken before EndConnect, so it covers the span from BeginConnect to
                // the callback; for example, 42 ms gives "in 42 ms" in the info text.
                long elapsed = stopwatch.ElapsedMilliseconds;
                tcpClient.EndConnect(res);

                var remote = (IPEndPoint)tcpClient.Client.RemoteEndPoint;
                string info = $"Connection established to {remote.Address}:{Port} in {elapsed} ms";
                // Связь успешно установлена
                OnSucceeded(elapsed, info);
            }
            catch (SocketException ex)
            {
                var result = GetSocketErrorCode(ex.SocketErrorCode);
                OnError(result, ex);
            }
            catch (Exception ex)
            {
                OnError(ErrorCode.INTERNAL_ERROR, ex);
            }
            finally
            {
                ScannerUtils.Dispose(res);
            }

            // Закрываем окончательно
            Close();
        }
    }

    private void Close()
    {
        lock (locker)
        {
            // Copy, then clear, so a second Close or a late callback finds null and does nothing.
            TcpClient client = tcpClient;
            tcpClient = null;
            if (client != null)
            {
                try
                {
                    client.Close();
                }
                catch
                {
                    // nop
                }
            }
        }
    }

    public override void Tick()
    {
        lock (locker)
        {
            // TimeoutSec is in seconds; for example, 5 sets a limit of 5000 ms, and the check
            // fires only while a connect is still pending.
            if (tcpClient != null && stopwatch != null && stopwatch.ElapsedMilliseconds > Options.TimeoutSec * 1000)
            {
                // timeout!
                OnError(ErrorCode.TIMEOUT);
                Close();
            }
        }
    }
}
