/*
 * A list of FileSelector objects, optionally created holding one selector.
 */
using System.Collections.Generic;

namespace AlsaVia
{
	internal class FileSelectorWrapper : List<FileSelector>
	{
		public FileSelectorWrapper() { }

		public FileSelectorWrapper(FileSelector selector)
		{
			base.Add(selector);
		}
	}
}
