/*
 * Builds escape strings of the form ESC [37;...] that carry a number, an encoding's code page, or
 * a fixed on/off flag.
 */
using System.Text;

namespace AlsaVia.TerminalEmulation
{
	internal static class VendorSequences
	{
		public static string BuildSequence(int value)
		{
			return string.Format("\u001b[37;{0}]", value);
		}

		public static string BuildCodePageSequence(Encoding encoding)
		{
			int codePage = encoding.CodePage;
			// For example, code page 1252 gives ESC [37;1;1252].
			return string.Format("\u001b[37;1;{0}]", codePage);
		}

		public static string DisableSequence => "\u001b[37;2;0]";

		public static string EnableSequence => "\u001b[37;2;1]";
	}
}
