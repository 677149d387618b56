/*
 * Declares a host contract that takes sockets to handle and receives log entries with an
 * exception.
 */
namespace AlsaVia.Net
{
    using System;
    using System.Net.Sockets;

    interface IProxyHost
    {
        void HandleSocket(Socket socket);

        void Log(LogLevel logLevel, string description, Exception exception);
    }
}
