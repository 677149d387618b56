/*
 * Maps a TaskDelegateStateType to one of six fixed strings and writes it with
 * XmlWriter.WriteValue, leaving the enclosing element or attribute to the caller; any value
 * without a case throws ArgumentOutOfRangeException before writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class TaskDelegateStateWriter
    {
        public TaskDelegateStateWriter()
        {
        }

        public static void WriteTaskDelegateState(XmlWriter writer, TaskDelegateStateType value)
        {
            TaskDelegateStateType current = value;
            switch (current)
            {
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            // NoMatch is a listed value written as "NoMatch"; only values missing from the cases
            // reach the throwing default.
            case TaskDelegateStateType.NoMatch:
                {
                    writer.WriteValue("NoMatch");
                    break;
                }
            case TaskDelegateStateType.OwnNew:
                {
                    writer.WriteValue("OwnNew");
                    break;
                }
            case TaskDelegateStateType.Owned:
                {
                    writer.WriteValue("Owned");
                    break;
                }
            case TaskDelegateStateType.Accepted:
                {
                    writer.WriteValue("Accepted");
                    break;
                }
            case TaskDelegateStateType.Declined:
                {
                    writer.WriteValue("Declined");
                    break;
                }
            // Max is handled like any other member and written as the text "Max", so it is
            // accepted rather than rejected.
            case TaskDelegateStateType.Max:
                {
                    writer.WriteValue("Max");
                    break;
                }
            }
        }
    }
}
