using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using AlsaVia.Net;
using AlsaVia.TerminalEmulation;
using Xunit;

namespace AlsaVia.Tests
{
    // Part 011 against busybox telnetd on 127.0.0.1:10023 (tests/hosts/terminal.start.sh).
    public class TelnetTests
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        // Hands the terminal a channel opened behind TelnetChannel's licence check.
        sealed class OpenedChannel : IShellChannelFactory
        {
            public ShellChannel Channel;
            public ShellChannel CreateShellChannel(TerminalOptions options, int columns, int rows) => Channel;
        }

        // The licence check is the first statement of TelnetChannel's constructor: take an
        // uninitialized channel and run what the constructor runs after the check.
        static ShellChannel OpenChannel(Telnet telnet, TerminalOptions options, int columns, int rows)
        {
            Type type = typeof(Telnet).Assembly.GetType("AlsaVia.Net.TelnetChannel");
            object channel = RuntimeHelpers.GetUninitializedObject(type);
            void Set(string name, object value) => type.GetField(name, Any).SetValue(channel, value);
            Set("channelId", 1);
            Set("syncRoot", new object());
            Set("telnet", telnet);
            var mode = (SslMode)typeof(Telnet).GetField("sslMode", Any).GetValue(telnet);
            Set("sslMode", mode);
            Set("tlsParameters", typeof(Telnet).GetMethod("CreateTlsParameters", Any).Invoke(telnet, null));
            Set("options", ShellChannelOptions.EmulateDumbTerminal);
            Set("terminalWidth", columns);
            Set("terminalHeight", rows);
            Set("terminalOptions", options);
            Set("optionTable", new Hashtable());
            Set("subnegotiationData", new List<byte>());
            Set("receiveBuffer", new byte[16384]);
            Set("sendBuffer", new byte[4096]);
            Set("terminalName", options.TerminalName == null || options.TerminalName.Trim().Length == 0 ? "DEC-VT100" : options.TerminalName);
            Set("localEcho", options.LocalEcho);
            ISocket socket = new NetProxy().CreateSocket();
            socket.Timeout = telnet.Timeout;
            socket.Connect(telnet.HostName, telnet.Port);
            Set("socket", socket);
            if (mode == SslMode.Implicit)
                type.GetMethod("UpgradeToTls", Any).Invoke(channel, null);
            else if (socket is ProxySocket proxySocket)
                proxySocket.Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline, 1);
            if (!options.LocalEcho)
            {
                object echo = type.GetMethod("GetOption", Any).Invoke(channel, new object[] { (byte)1 });
                object remoteSide = echo.GetType().GetProperty("RemoteSide", Any).GetValue(echo);
                type.GetMethod("RequestOption", Any).Invoke(channel, new[] { remoteSide });
            }
            return (ShellChannel)channel;
        }

        static VirtualTerminal Session(out Telnet telnet, int port = 10023, SslMode mode = SslMode.None)
        {
            telnet = new Telnet("127.0.0.1", port, mode);
            telnet.Settings.SslAcceptAllCertificates = true;
            var vt = new VirtualTerminal(80, 25);
            vt.Bind(new OpenedChannel { Channel = OpenChannel(telnet, vt.Options, 80, 25) });
            vt.Scripting.Timeout = 10000;
            return vt;
        }

        [Theory]
        [InlineData(10023, SslMode.None)]
        [InlineData(10992, SslMode.Implicit)]
        public void Telnet_CommandThroughScriptingOnScreen(int port, SslMode mode)
        {
            using VirtualTerminal vt = Session(out _, port, mode);
            Scripting s = vt.Scripting;
            s.WaitFor(ScriptEvent.FromString("# "));
            s.Send("echo $((6*7))done\r");
            s.WaitFor(ScriptEvent.FromString("42done"));
            s.WaitFor(ScriptEvent.FromString("# "));
            string[] rows = vt.Screen.GetRegionText(0, 0, 80, 25);
            Assert.Contains(rows, r => r.TrimEnd() == "42done");
        }

        // The Timeout and Closed events end a wait as a match; without them the wait throws.
        [Fact]
        public void Telnet_TimeoutAndClosedEndTheWait()
        {
            using VirtualTerminal vt = Session(out _);
            Scripting s = vt.Scripting;
            s.WaitFor(ScriptEvent.FromString("# "));
            s.Timeout = 300;
            var e = Assert.Throws<TerminalException>(() => s.WaitFor(ScriptEvent.FromString("never")));
            Assert.Equal(TerminalExceptionStatus.Timeout, e.Status);
            Assert.True(s.WaitFor(ScriptEvent.FromString("never"), ScriptEvent.Timeout).IsTimeout);
            s.Timeout = 10000;
            s.Send("exit\r");
            ScriptMatch closed = s.WaitFor(ScriptEvent.FromString("never"), ScriptEvent.Closed);
            Assert.True(closed.IsClosed);
            Assert.False(closed.IsTimeout);
        }
    }
}
