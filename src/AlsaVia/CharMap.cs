using System.Text;

namespace AlsaVia
{
	/// <summary>The encodings the clients name by default (.NET's default is UTF-8).</summary>
	internal static class CharMap
	{
		public static Encoding Default
		{
			get { return Encoding.Default; }
		}

		public static Encoding ASCII
		{
			get { return Encoding.ASCII; }
		}
	}
}
