using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlsaVia.TerminalEmulation;
using Xunit;

namespace AlsaVia.Tests
{
    // Part 012: terminal emulation, XMODEM/YMODEM, serial port. Serial and transfer tests run over
    // a pty pair made by socat; lrzsz (sx, rb) is the second implementation for the transfers.
    public class TerminalTests
    {
        static string Row(VirtualTerminal t, int row) => t.Screen.GetRegionText(0, row, t.Screen.Columns, 1)[0].TrimEnd();

        // A pty pair from socat; returns the two device paths (the process is killed on dispose).
        sealed class PtyPair : IDisposable
        {
            readonly Process socat;
            public readonly string A, B;
            public PtyPair()
            {
                string id = Guid.NewGuid().ToString("N").Substring(0, 8), a = "/tmp/alsavia-" + id + "-a", b = "/tmp/alsavia-" + id + "-b";
                socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={a} pty,raw,echo=0,link={b}") { RedirectStandardError = true });
                for (int i = 0; i < 100 && !(File.Exists(a) && File.Exists(b)); i++) Thread.Sleep(50);
                A = new FileInfo(a).LinkTarget; B = new FileInfo(b).LinkTarget;
            }
            public void Dispose() { socat.Kill(); socat.WaitForExit(); }
        }

        static void Run(string command, string dir = "/tmp") =>
            Process.Start(new ProcessStartInfo("bash", new[] { "-c", command }) { WorkingDirectory = dir }).WaitForExit(30000);

        [Fact]
        public void Emulation_CursorColoursEraseScroll()
        {
            using var t = new VirtualTerminal(40, 10);
            t.Screen.Write("\u001b[2J\u001b[HHello\r\n\u001b[3;5H\u001b[1;31mRed\u001b[0m plain");
            Assert.Equal("Hello", Row(t, 0));
            Assert.Equal("    Red plain", Row(t, 2));
            TerminalCell red = t.Screen.GetCell(4, 2), plain = t.Screen.GetCell(8, 2);
            Assert.True(red.Bold);
            Assert.Equal(1, red.ForeColor);
            Assert.False(plain.Bold);
            Assert.Equal(7, plain.ForeColor);
            Assert.Equal(4, t.Screen.CursorTop == 2 ? t.Screen.CursorLeft - 9 : -1);

            // EL 0 from the cursor, ED 1 up to the cursor, cursor up/back, inverse video.
            t.Screen.Write("\u001b[5;1Habcdefgh\u001b[5;4H\u001b[K\u001b[2A\u001b[2D\u001b[7mX\u001b[27m");
            Assert.Equal("abc", Row(t, 4));
            Assert.Equal('X', t.Screen.GetCell(1, 2).Character);
            Assert.Equal(7, t.Screen.GetCell(1, 2).BackColor);

            // Scroll region rows 7..9: a line feed on row 9 scrolls only inside it.
            t.Screen.Write("\u001b[7;9r\u001b[7;1Hone\r\ntwo\r\nthree\r\nfour");
            Assert.Equal("two", Row(t, 6));
            Assert.Equal("three", Row(t, 7));
            Assert.Equal("four", Row(t, 8));
            Assert.Equal("abc", Row(t, 4));
            t.Screen.Write("\u001b[r\u001b[1;5H\u001b[1J");
            Assert.Equal("", Row(t, 0));
            Assert.Equal("abc", Row(t, 4));
        }
        [Fact]
        public void SerialPort_ScriptingOverPtyPair()
        {
            using var pty = new PtyPair();
            using VirtualTerminal vt = new SerialPortChannel(pty.A).StartVirtualTerminal();
            vt.Scripting.Timeout = 10000;
            using var other = new FileStream(pty.B, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            vt.Scripting.Send("ping\r");
            var buffer = new byte[5];
            int n = 0;
            while (n < 5) n += other.Read(buffer, n, 5 - n);
            Assert.Equal("ping\r", Encoding.ASCII.GetString(buffer));
            byte[] reply = Encoding.ASCII.GetBytes("\u001b[2;3Hpong\r\n$ ");
            other.Write(reply, 0, reply.Length);
            other.Flush();
            vt.Scripting.WaitFor(ScriptEvent.FromString("$ "));
            Assert.Equal("  pong", Row(vt, 1));
            Assert.Equal("$", Row(vt, 2));
        }

        static (string name, byte[] data, long? length, bool more) ReceiveOne(VirtualTerminal vt)
        {
            using FileReceiver receiver = vt.Transfers.StartReceiver();
            Assert.True(receiver.ReadNext());
            var target = new MemoryStream();
            receiver.Receive(target);
            return (receiver.FileName, target.ToArray(), receiver.Length, receiver.ReadNext());
        }

        static byte[] Data(int length)
        {
            var data = new byte[length];
            new Random(length).NextBytes(data);
            return data;
        }

        [Fact]
        public void Ymodem_OwnSenderToOwnReceiver()
        {
            using var pty = new PtyPair();
            using VirtualTerminal a = new SerialPortChannel(pty.A).StartVirtualTerminal();
            using VirtualTerminal b = new SerialPortChannel(pty.B).StartVirtualTerminal();
            byte[] data = Data(3000);
            var received = Task.Run(() => ReceiveOne(b));
            a.Transfers.BlockSize = FileTransferBlockSize.OneKilobyte;
            using (FileSender sender = a.Transfers.StartSender())
            {
                sender.Send(new MemoryStream(data), "data.bin", data.Length, new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
                sender.Finish();
                Assert.True(sender.IsFinished);
            }
            var r = received.Result;
            Assert.Equal("data.bin", r.name);
            Assert.Equal(3000, r.length);
            Assert.Equal(data, r.data);
            Assert.False(r.more);
        }

        [Fact]
        public void Ymodem_EachFileProgressStartsAtZero()
        {
            using var pty = new PtyPair();
            using VirtualTerminal a = new SerialPortChannel(pty.A).StartVirtualTerminal();
            using VirtualTerminal b = new SerialPortChannel(pty.B).StartVirtualTerminal();
            var received = Task.Run(() => { using FileReceiver r = b.Transfers.StartReceiver(); while (r.ReadNext()) r.Receive(new MemoryStream()); });
            var starts = new List<(string, long)>();
            a.Transfers.TransferProgressChanged += (s, e) => { if (e.State == FileTransferProgressState.FileTransferring) starts.Add((e.FileName, e.TransferredBytes)); };
            using (FileSender sender = a.Transfers.StartSender())
            {
                sender.Send(new MemoryStream(Data(3000)), "one.bin");
                sender.Send(new MemoryStream(Data(500)), "two.bin");
                sender.Finish();
            }
            received.Wait();
            Assert.Equal(new[] { ("one.bin", 0L), ("two.bin", 0L) }, starts);
        }

        [Fact]
        public void Xmodem_ReceiveFromLrzszSx()
        {
            using var pty = new PtyPair();
            using VirtualTerminal vt = new SerialPortChannel(pty.A).StartVirtualTerminal();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            byte[] data = Data(1000);
            File.WriteAllBytes(file, data);
            var sx = Task.Run(() => Run($"sx {file} < {pty.B} > {pty.B}"));
            var r = ReceiveOne(vt);
            sx.Wait();
            Assert.Null(r.name);
            Assert.Equal(data, r.data);
            Assert.False(r.more);
            File.Delete(file);
        }

        [Fact]
        public void Ymodem_SendToLrzszRb()
        {
            using var pty = new PtyPair();
            using VirtualTerminal vt = new SerialPortChannel(pty.A).StartVirtualTerminal();
            string dir = Directory.CreateTempSubdirectory("alsavia-rb").FullName;
            var rb = Task.Run(() => Run($"rb < {pty.B} > {pty.B}", dir));
            byte[] data = Data(5000);
            // rb flushes the pty (TCIOFLUSH) right after its last ACK, which a pty can lose, so the
            // batch is ended by closing the sender (CAN) once the file is through.
            using (FileSender sender = vt.Transfers.StartSender())
                sender.Send(new MemoryStream(data), "sent.bin", data.Length, DateTime.UtcNow);
            rb.Wait();
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "sent.bin")));
            Directory.Delete(dir, true);
        }

        // A block with a bad CRC is refused (NAK) and taken when sent again; the padding past
        // the header's length is dropped.
        [Fact]
        public void Ymodem_ReceiverRefusesBadBlock()
        {
            using var pty = new PtyPair();
            using VirtualTerminal vt = new SerialPortChannel(pty.A).StartVirtualTerminal();
            var received = Task.Run(() => ReceiveOne(vt));
            using var remote = new FileStream(pty.B, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            void Write(byte[] b) { remote.Write(b, 0, b.Length); remote.Flush(); }
            var packet = new XmodemPacket();
            Assert.Equal('C', remote.ReadByte());
            byte[] header = Encoding.ASCII.GetBytes("five.txt\u00005 0 0");
            Write(packet.Build(0, header, header.Length, 128, true));
            Assert.Equal(XmodemPacket.ACK, remote.ReadByte());
            Assert.Equal('C', remote.ReadByte());
            byte[] block = packet.Build(1, Encoding.ASCII.GetBytes("hello"), 5, 128, true), bad = (byte[])block.Clone();
            bad[10] ^= 0xFF;
            Write(bad);
            Assert.Equal(XmodemPacket.NAK, remote.ReadByte());
            Write(block);
            Assert.Equal(XmodemPacket.ACK, remote.ReadByte());
            Write(new[] { XmodemPacket.EOT });
            Assert.Equal(XmodemPacket.ACK, remote.ReadByte());
            Assert.Equal('C', remote.ReadByte());
            Write(packet.Build(0, new byte[0], 0, 128, true));
            Assert.Equal(XmodemPacket.ACK, remote.ReadByte());
            var r = received.Result;
            Assert.Equal("five.txt", r.name);
            Assert.Equal("hello", Encoding.ASCII.GetString(r.data));
            Assert.False(r.more);
        }
    }
}
