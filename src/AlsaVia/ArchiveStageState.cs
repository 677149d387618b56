/*
 * Stage values Idle, Running and Completed are numbered 0 to 2, so the default value is Idle.
 */
namespace AlsaVia
{
	internal enum ArchiveStageState
	{
		Idle,
		Running,
		Completed
	}
}
