/*
 * Serializes a conjunction of rule conditions to XML. Each entry of the parallel Values and
 * ValueKinds arrays is matched by kind and type-checked, then written as one of: an AllInternal or
 * True string, a RecipientIs list, a SenderDepartments list, or a nested And that recurses into
 * this same class. Child writers come from NamespacedObjectRegistry through GetOrCreate, and the
 * fields only hold the latest one fetched. RuleConditionWriter hands its And values here.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class AndConditionWriter : ElementWriter<RuleConditionList2>
    {
        /// <summary>
        /// Holds the writer for nested And entries. It is reassigned on each such entry and can end
        /// up referring to this very instance when this is the registered "And" writer.
        /// </summary>
        private AndConditionWriter andWriter;

        private RecipientIsWriter recipientIsWriter;

        private SenderDepartmentsWriter senderDepartmentsWriter;

        public AndConditionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Looks up an instance under the key xmlNamespace + "/" + elementName, e.g.
        /// ".../2006/types/And", and builds and registers a new one only when the lookup returns
        /// null. A null elementName gives the key xmlNamespace + "/".
        /// </summary>
        public static AndConditionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            AndConditionWriter instance = NamespacedObjectRegistry.FindObject<AndConditionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new AndConditionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, RuleConditionList2 conditions)
        {
            // With a null ElementName no wrapper is written, so the entries go straight into
            // whatever element the caller has open.
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // When Values is null, only the wrapper element, if any, is written.
            if (conditions.Values != null)
            {
                // ValueKinds[i] names the element for Values[i], so both arrays must have the same
                // length, and ValueKinds must be non-null whenever Values is. This check runs
                // after the start tag has been written.
                if (conditions.Values.Length != conditions.ValueKinds.Length)
                {
                    throw new InvalidOperationException("Element and its metadata element have different lengths.");
                }
                for (int i = 0; i < conditions.Values.Length; i++)
                {
                    // Kinds other than the five handled below fall through every branch and write
                    // nothing for that entry.
                    ItemsChoiceType3 valueKind = conditions.ValueKinds[i];
                    if (valueKind == ItemsChoiceType3.AllInternal)
                    {
                        // The "is" test is false for null, so a null value under a handled kind
                        // also throws.
                        if (!(conditions.Values[i] is string))
                        {
                            throw new InvalidOperationException("Element name does not match its type.");
                        }
                        ValueWriter.WriteString(writer, (string)conditions.Values[i], "AllInternal", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                    }
                    else
                    {
                        if (valueKind != ItemsChoiceType3.And)
                        {
                            if (valueKind != ItemsChoiceType3.RecipientIs)
                            {
                                if (valueKind != ItemsChoiceType3.SenderDepartments)
                                {
                                    if (valueKind == ItemsChoiceType3.True)
                                    {
                                        if (!(conditions.Values[i] is string))
                                        {
                                            throw new InvalidOperationException("Element name does not match its type.");
                                        }
                                        ValueWriter.WriteString(writer, (string)conditions.Values[i], "True", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                                    }
                                }
                                else
                                {
                                    if (!(conditions.Values[i] is StringCollection))
                                    {
                                        throw new InvalidOperationException("Element name does not match its type.");
                                    }
                                    this.senderDepartmentsWriter = SenderDepartmentsWriter.GetOrCreate("SenderDepartments", "http://schemas.microsoft.com/exchange/services/2006/types");
                                    this.senderDepartmentsWriter.WriteXml(writer, (StringCollection)conditions.Values[i]);
                                }
                            }
                            else
                            {
                                if (!(conditions.Values[i] is StringList2))
                                {
                                    throw new InvalidOperationException("Element name does not match its type.");
                                }
                                this.recipientIsWriter = RecipientIsWriter.GetOrCreate("RecipientIs", "http://schemas.microsoft.com/exchange/services/2006/types");
                                this.recipientIsWriter.WriteXml(writer, (StringList2)conditions.Values[i]);
                            }
                        }
                        else
                        {
                            if (!(conditions.Values[i] is RuleConditionList2))
                            {
                                throw new InvalidOperationException("Element name does not match its type.");
                            }
                            // Nested conjunctions go through the registered "And" writer. For
                            // example, kinds [And] holding a RuleConditionList2 with kinds
                            // [RecipientIs] produce And > And > RecipientIs.
                            this.andWriter = AndConditionWriter.GetOrCreate("And", "http://schemas.microsoft.com/exchange/services/2006/types");
                            this.andWriter.WriteXml(writer, (RuleConditionList2)conditions.Values[i]);
                        }
                    }
                }
            }
            // Closes the wrapper under the same null-name test as the opening, so start and end
            // tags stay paired.
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
