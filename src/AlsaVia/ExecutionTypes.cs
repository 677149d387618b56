/*
 * Two internal enumerations with fixed integer values; zero is each enum's default member.
 */
namespace AlsaVia
{
    internal enum TransferPhase
    {
        None = 0,
        Started = 1,
        Finished = 2
    }
    
    internal enum ConflictPolicy
    {
        Ignore = 0,
        Overwrite = 1,
        Rename = 2,
        Skip = 3
    }
}
