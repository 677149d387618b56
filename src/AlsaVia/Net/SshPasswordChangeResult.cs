/*
 * Three outcomes: Success (0), ChangedButNotAuthenticated (1) and Failure (2).
 */
namespace AlsaVia.Net
{
	public enum SshPasswordChangeResult
	{
		Success,
		ChangedButNotAuthenticated,
		Failure
	}
}
