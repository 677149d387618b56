/*
 * Wraps one ActionBase, so it can hold any subclass such as NamedAction or TimedAction.
 */
using System;

namespace AlsaVia.Exchange
{
	internal class ActionContainer
    {
        public ActionBase Action;
    }
}
