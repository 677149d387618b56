/*
 * Provides ReadCommonElement, the fallback that most readers here call for elements they do not
 * match. It walks the reader through the content with the same ReadUntilElement, AdvanceReader and
 * CanReadElement steps as the typed readers, but records nothing on the operation. GetOrCreate
 * caches one instance per element name.
 */
namespace AlsaVia.Exchange
{
    internal class ReaderBase : XmlElementObject
    {
        public ReaderBase(string elementName)
            : base(elementName)
        {
        }

        public static ReaderBase GetOrCreate(string elementName)
        {
            ReaderBase obj = ElementObjectRegistry.FindElement<ReaderBase>(elementName);
            if (obj == null)
            {
                obj = new ReaderBase(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public void ReadCommonElement(System.Xml.XmlReader reader, ExchangeOperation operation)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }
    }
}
