/*
 * Picks a TCP port for the local API: the first free port in the fixed 5000–5099 range, or else
 * one chosen by the operating system. A port counts as free when a listener can be started and
 * stopped on it at the loopback address.
 */
using System.Net.Sockets;
using System.Net;

namespace Ixtavik.Client.Core.Utilities;

/// <summary>
/// 端口管理器 - 动态分配可用端口
/// </summary>
public static class PortManager
{
    /// <summary>
    /// Both bounds are inclusive, giving a pool of 100 ports.
    /// </summary>
    private const int START_PORT = 5000;
    private const int END_PORT = 5099;

    /// <summary>
    /// 获取可用端口
    /// </summary>
    public static int GetAvailablePort()
    {
        // 优先使用端口池（5000-5099）
        for (var port = START_PORT; port <= END_PORT; port++)
        {
            if (IsPortAvailable(port))
            {
                Console.WriteLine("[PortManager] ✅ Allocated port " + port + " from pool");
                return port;
            }
        }

        // 如果端口池已满，使用动态分配
        Console.WriteLine("[PortManager] ⚠\ufe0f Port pool exhausted, using dynamic allocation");
        return GetDynamicPort();
    }

    /// <summary>
    /// 检查端口是否可用
    /// </summary>
    private static bool IsPortAvailable(int port)
    {
        try
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            // The listener is stopped at once, so the probed port is released again before its
            // number is returned.
            listener.Stop();
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// 动态分配端口
    /// </summary>
    private static int GetDynamicPort()
    {
        // 通过绑定端口 0 获取操作系统分配的可用端口
        using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // Binding to port 0 makes the system choose a free port. The socket is disposed when the
        // method returns, so the port number is reported but the port is not held.
        socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        var port = ((IPEndPoint)socket.LocalEndPoint!).Port;
        Console.WriteLine("[PortManager] ✅ Allocated dynamic port " + port);
        return port;
    }

    /// <summary>
    /// 获取端口池中可用端口数量
    /// </summary>
    public static int GetAvailablePortCount()
    {
        var count = 0;
        // Probes each of the 100 ports in turn, opening and closing a listener on every one.
        for (var port = START_PORT; port <= END_PORT; port++)
        {
            if (IsPortAvailable(port))
                count++;
        }

        return count;
    }
}
