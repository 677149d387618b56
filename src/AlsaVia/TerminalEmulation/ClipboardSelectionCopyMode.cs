/*
 * Public switch where CopyAutomatically is 0, so it is the default value.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum ClipboardSelectionCopyMode
	{
		CopyAutomatically,
		DoNotCopy
	}
}
