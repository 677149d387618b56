/*
 * Converts a TaskStatusType into one of five strings, such as NotStarted or WaitingOnOthers, and
 * writes it through XmlWriter.WriteValue at the writer's current position; unmatched values throw
 * ArgumentOutOfRangeException before any output.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class TaskStatusWriter
    {
        public TaskStatusWriter()
        {
        }

        public static void WriteTaskStatus(XmlWriter writer, TaskStatusType value)
        {
            TaskStatusType current = value;
            switch (current)
            {
            // If writer is null, a matched value fails at WriteValue with NullReferenceException,
            // while an unmatched one still throws here first, since this branch never touches the
            // writer.
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            case TaskStatusType.NotStarted:
                {
                    writer.WriteValue("NotStarted");
                    break;
                }
            case TaskStatusType.InProgress:
                {
                    writer.WriteValue("InProgress");
                    break;
                }
            case TaskStatusType.Completed:
                {
                    writer.WriteValue("Completed");
                    break;
                }
            case TaskStatusType.WaitingOnOthers:
                {
                    writer.WriteValue("WaitingOnOthers");
                    break;
                }
            case TaskStatusType.Deferred:
                {
                    writer.WriteValue("Deferred");
                    break;
                }
            }
        }
    }
}
