/*
 * Path for remote SCP locations: overrides LocalPath's separators with a single forward slash and
 * parses the given string when constructed.
 */
using AlsaVia.IO;

namespace AlsaVia.Net
{
	internal class ScpPath : LocalPath
	{
		protected override char[] SeparatorChars
		{
			get { return new[] {'/'}; }
		}

		protected override string Separator
		{
			get { return "/"; }
		}

		public ScpPath(string path) : base(true) {
			this.SetPath(path, AlsaVia.IO.SearchMode.Default, AlsaVia.IO.TransferAction.ResumeClobber);
		}
	}
}
