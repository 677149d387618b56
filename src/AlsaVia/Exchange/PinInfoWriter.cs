/*
 * Writes a FolderInfo as five values in the types namespace. DisplayName goes under PIN, then
 * CanCreate, CanDelete, CanRead and CanWrite go under IsValid, PinExpired, LockedOut and
 * FirstTimeUser. PinInfoContainerWriter and PinInfoHolderWriter reach it under the name PinInfo.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class PinInfoWriter : ElementWriter<FolderInfo> {
		public PinInfoWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
		}
		public static PinInfoWriter GetOrCreate(string elementName, string xmlNamespace) {
			PinInfoWriter instance = NamespacedObjectRegistry.FindObject<PinInfoWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new PinInfoWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		/// <summary>
		/// There are no null checks: all five values are written on every call.
		/// </summary>
		public override void WriteXml(XmlWriter writer, FolderInfo info) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            ValueWriter.WriteString(writer, info.DisplayName, "PIN", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The four flags follow the string in this fixed order, each flag under a name
            // unrelated to its property.
            ValueWriter.WriteBool(writer, info.CanCreate, "IsValid", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBool(writer, info.CanDelete, "PinExpired", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBool(writer, info.CanRead, "LockedOut", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBool(writer, info.CanWrite, "FirstTimeUser", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
