/*
 * Password reply flags on bits 0 to 2, which can be OR-combined.
 */
using System;

namespace AlsaVia.Compression
{
	[Flags]
	public enum ArchivePasswordActions
	{
		UsePassword = 1,
		SkipFile = 2,
		Cancel = 4
	}
}
