/*
 * Recording contract with an IsRecording flag and a merge of two StringBuilders.
 */
using System.Text;

namespace AlsaVia.TerminalEmulation
{
	interface IRecordWriter
	{
		bool IsRecording { get; }
		void MergeBuilders(System.Text.StringBuilder first, System.Text.StringBuilder second);
	}
}
