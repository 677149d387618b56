/*
 * Archive operation codes 0 to 6, with None as the zero default.
 */
namespace AlsaVia.Compression
{
	public enum ArchiveOperation
	{
		None = 0,
		Add = 1,
		Extract = 2,
		Delete = 3,
		Save = 4,
		Close = 5,
		GetItems = 6
	}
}
