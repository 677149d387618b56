/*
 * Writes a string list as an element containing one Value child per string, in array order.
 * AndConditionWriter and RuleConditionWriter use it for RecipientIs conditions.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class RecipientIsWriter : ElementWriter<StringList2>
    {
        public RecipientIsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static RecipientIsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RecipientIsWriter instance = NamespacedObjectRegistry.FindObject<RecipientIsWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RecipientIsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, StringList2 recipients)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // When Items is null, only the wrapper, if any, is written.
            if (recipients.Items != null)
            {
                string[] array = recipients.Items;
                for (int i = 0; i < array.Length; i++)
                {
                    string text = array[i];
                    // Because string is sealed, this test passes for every non-null entry. A null
                    // entry makes GetType throw NullReferenceException.
                    if (text.GetType() == typeof(string))
                    {
                        ValueWriter.WriteString(writer, text, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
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
