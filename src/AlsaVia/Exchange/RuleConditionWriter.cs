/*
 * Writes a rule's single condition. ValueKind selects which element Value becomes and which
 * runtime type Value must have. AllInternal and True take a string, RecipientIs a StringList2,
 * SenderDepartments a StringCollection, and And a RuleConditionList2, which is handed to
 * AndConditionWriter. That writer repeats this dispatch for each entry of its arrays.
 * TransportRuleWriter uses this class for the Condition element.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class RuleConditionWriter : ElementWriter<RuleCondition2>
    {
        /// <summary>
        /// Each child writer field is set just before use and holds only the last instance fetched
        /// from the registry.
        /// </summary>
        private SenderDepartmentsWriter senderDepartmentsWriter;

        private AndConditionWriter andWriter;

        private RecipientIsWriter recipientIsWriter;

        public RuleConditionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static RuleConditionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RuleConditionWriter instance = NamespacedObjectRegistry.FindObject<RuleConditionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RuleConditionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, RuleCondition2 condition)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null Value writes an empty wrapper and ignores ValueKind.
            if (condition.Value != null)
            {
                // For example, ValueKind RecipientIs with a StringList2 of two strings yields a
                // RecipientIs element holding two Value children.
                ItemChoiceType valueKind = condition.ValueKind;
                if (valueKind == ItemChoiceType.AllInternal)
                {
                    if (!(condition.Value is string))
                    {
                        // Kind and type disagree here, e.g. AllInternal with a StringList2. The
                        // start tag has already been written when this throws.
                        throw new InvalidOperationException("Element name does not match its type.");
                    }
                    ValueWriter.WriteString(writer, (string)condition.Value, "AllInternal", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                else
                {
                    if (valueKind != ItemChoiceType.And)
                    {
                        if (valueKind != ItemChoiceType.RecipientIs)
                        {
                            // Any other ItemChoiceType value writes nothing inside the wrapper and
                            // raises no error.
                            if (valueKind != ItemChoiceType.SenderDepartments)
                            {
                                if (valueKind == ItemChoiceType.True)
                                {
                                    if (!(condition.Value is string))
                                    {
                                        throw new InvalidOperationException("Element name does not match its type.");
                                    }
                                    ValueWriter.WriteString(writer, (string)condition.Value, "True", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                                }
                            }
                            else
                            {
                                if (!(condition.Value is StringCollection))
                                {
                                    throw new InvalidOperationException("Element name does not match its type.");
                                }
                                this.senderDepartmentsWriter = SenderDepartmentsWriter.GetOrCreate("SenderDepartments", "http://schemas.microsoft.com/exchange/services/2006/types");
                                this.senderDepartmentsWriter.WriteXml(writer, (StringCollection)condition.Value);
                            }
                        }
                        else
                        {
                            if (!(condition.Value is StringList2))
                            {
                                throw new InvalidOperationException("Element name does not match its type.");
                            }
                            this.recipientIsWriter = RecipientIsWriter.GetOrCreate("RecipientIs", "http://schemas.microsoft.com/exchange/services/2006/types");
                            this.recipientIsWriter.WriteXml(writer, (StringList2)condition.Value);
                        }
                    }
                    else
                    {
                        if (!(condition.Value is RuleConditionList2))
                        {
                            throw new InvalidOperationException("Element name does not match its type.");
                        }
                        this.andWriter = AndConditionWriter.GetOrCreate("And", "http://schemas.microsoft.com/exchange/services/2006/types");
                        // Delegating to AndConditionWriter lets conjunctions nest to any depth,
                        // with each level going through the same kind-to-type checks.
                        this.andWriter.WriteXml(writer, (RuleConditionList2)condition.Value);
                    }
                }
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
