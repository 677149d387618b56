/*
 * Wraps an array of ResultGroup entries, null until assigned.
 */
namespace AlsaVia.Exchange
{
    internal class ResultGroups
    {
        public ResultGroup[] Groups;
    }
}
