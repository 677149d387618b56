/*
 * Writes a FlagRecord: a FlagStatus enum element every time, then StartDate, DueDate and
 * CompleteDate, each only when the record's matching Is...Set flag is true. The writer keeps no
 * state of its own and is cached per namespace and element name.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class FlagWriter : ElementWriter<FlagRecord>
    {
        public FlagWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        #region Online member(s)

        public static FlagWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            FlagWriter writer = NamespacedObjectRegistry.FindObject<FlagWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new FlagWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, FlagRecord flag)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // FlagStatus is written first and without any condition, so even a record with no
            // dates produces one child.
            ValueWriter.WriteEnum(writer, flag.FlagStatus, "FlagStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Presence is decided by the Set flags, not by the time values: IsStartSet false with
            // IsDueSet true gives FlagStatus then DueDate, whatever StartTime holds.
            if (flag.IsStartSet)
            {
                ValueWriter.WriteDateTime(writer, flag.StartTime, "StartDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (flag.IsDueSet)
            {
                ValueWriter.WriteDateTime(writer, flag.DueTime, "DueDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Dates always come out in the order Start, Due, Complete, whichever of them are set.
            if (flag.IsCompleteSet)
            {
                ValueWriter.WriteDateTime(writer, flag.CompleteTime, "CompleteDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
