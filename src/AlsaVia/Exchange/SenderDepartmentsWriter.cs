/*
 * Writes a string collection as an element holding one Value child per string, in order. The
 * condition writers use it for SenderDepartments kinds.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class SenderDepartmentsWriter : ElementWriter<StringCollection>
    {
        public SenderDepartmentsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static SenderDepartmentsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SenderDepartmentsWriter instance = NamespacedObjectRegistry.FindObject<SenderDepartmentsWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new SenderDepartmentsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, StringCollection departments)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // When Items is null, only the wrapper, if any, is written.
            if (departments.Items != null)
            {
                string[] array = departments.Items;
                for (int i = 0; i < array.Length; i++)
                {
                    string text = array[i];
                    // Every non-null string passes this test since string is sealed. A null entry
                    // throws NullReferenceException from GetType.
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
