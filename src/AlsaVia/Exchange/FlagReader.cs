/*
 * Reads a flag element into a FlagRecord. The status text goes through FlagStatusParser, and the
 * three date texts are converted with Convert.ToDateTime. Each date that is read also sets its own
 * flag (IsStartSet, IsDueSet or IsCompleteSet), so a caller can tell a date that was present from
 * one left at its default.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    internal class FlagReader : ElementReader<FlagRecord>
    {
        public FlagReader (string tag) : base (tag) { }

        public static FlagReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<FlagReader> (tag);

            if (obj == null)
            {
                obj = new FlagReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        public override void ReadContent (XmlReader reader, FlagRecord flagRecord)
        {
            if (ReadUntilElement (reader))
                AdvanceReader (reader);

            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                switch (reader.LocalName)
                {
                    case "FlagStatus":
                        // An empty element is skipped, leaving the property and its flag
                        // untouched.
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string statusTypeStr = reader.Value;
                        // FlagStatus has no matching flag property; it is simply overwritten.
                        flagRecord.FlagStatus = FlagStatusParser.ParseFlagStatus (statusTypeStr);
                    break;

                    case "StartDate":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string startDateTimeStr = reader.Value;
                        // Convert.ToDateTime parses with the current culture and throws
                        // FormatException on text it cannot parse; IsStartSet is set only after a
                        // successful parse.
                        flagRecord.StartTime    = Convert.ToDateTime (startDateTimeStr);
                        flagRecord.IsStartSet   = true;
                    break;

                    case "DueDate":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string dueDateTimeStr = reader.Value;
                        // Same rule as StartDate: IsDueSet turns true only once DueTime has been
                        // assigned.
                        flagRecord.DueTime    = Convert.ToDateTime (dueDateTimeStr);
                        flagRecord.IsDueSet   = true;
                    break;

                    case "CompleteDate":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string completedDateTimeStr = reader.Value;
                        // CompleteTime and IsCompleteSet follow the same order, so a failed parse
                        // leaves IsCompleteSet as it was.
                        flagRecord.CompleteTime     = Convert.ToDateTime (completedDateTimeStr);
                        flagRecord.IsCompleteSet    = true;
                    break;
                }

                if (HasElementName)
                    AdvanceReader (reader);
            }
            while (CanReadElement (reader));
        }
    }
}
