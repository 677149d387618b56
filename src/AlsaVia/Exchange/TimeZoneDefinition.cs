/*
 * Holds TimeZoneRules and an array of ZoneOffset entries; FreeBusyView references it.
 */
namespace AlsaVia.Exchange
{
    internal class TimeZoneDefinition
    {
        public TimeZoneRules Rules;
        public ZoneOffset[] Zones;
    }
}
