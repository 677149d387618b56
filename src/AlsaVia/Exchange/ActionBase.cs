/*
 * Empty base that EmptyAction, NamedAction and TimedAction extend; ActionContainer stores one.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ActionBase
    {
    }
}
