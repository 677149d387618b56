/*
 * Why a password is requested. PasswordRequired is the zero default.
 */
namespace AlsaVia.Compression
{
	public enum ArchivePasswordReason
	{
		PasswordRequired = 0,
		IncorrectPasswordOrCorruptedData = 1
	}
}
