/*
 * Wraps a single int of flags; the group member requests carry one.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class OptionSet
    {
        public int Flags;
    }
}
