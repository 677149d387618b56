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
    }
}
