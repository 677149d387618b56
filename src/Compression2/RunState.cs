/*
 * Run status: Idle, Running or Done, with Idle as the zero default.
 */
namespace Compression2
{
    internal enum RunState
    {
        Idle,
        Running,
        Done
    }
}
