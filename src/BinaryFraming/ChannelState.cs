/*
 * Gives two channel states, with Idle as the zero default.
 */
namespace BinaryFraming;


internal enum ChannelState
{
	Idle,
	Active
}
