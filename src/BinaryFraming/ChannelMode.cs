/*
 * Numbers its modes from 1, so default(ChannelMode), which is 0, matches no named member.
 */
namespace BinaryFraming;


internal enum ChannelMode
{
	First = 1,
	Second,
	Third
}
