/*
 * AvailabilityBase variant holding a single note string.
 */
namespace AlsaVia.Exchange
{
    internal class NoteAvailability : AvailabilityBase
    {
		public string Note;
    }
}
