/*
 * Steps through an encrypted shared folder data element without reading any of its children. The
 * loop has no dispatch, so the Resolution passed in keeps the values it already had.
 * SharingResultReader uses this reader for each EncryptedSharedFolderData element when it builds
 * its list of resolutions.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class EncryptedSharedFolderDataReader : ElementReader<Resolution>
    {
        public EncryptedSharedFolderDataReader(string elementName) : base((elementName))
        {
        }

        public static EncryptedSharedFolderDataReader Create(string elementName)
        {
            EncryptedSharedFolderDataReader serializer = ElementObjectRegistry.FindElement<EncryptedSharedFolderDataReader>(elementName);
            if (serializer == null)
            {
                serializer = new EncryptedSharedFolderDataReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, Resolution resolution)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            // Each pass only advances while HasElementName is true and then checks CanReadElement,
            // which ends the loop.
            while (true)
            {
                if (HasElementName)
                    AdvanceReader(reader);
                if (!CanReadElement(reader))
                    break;
            }
        }
    }
}
