/*
 * Open modes. All except OpenOrCreate take their numbers from System.IO.FileMode.
 */
using System.IO;

namespace AlsaVia.Compression
{
	public enum ArchiveOpenMode
	{
		OpenOrCreate = 0,
		CreateNew = FileMode.CreateNew,
		Create = FileMode.Create,
		Open = FileMode.Open,
		Truncate = FileMode.Truncate
	}
}
