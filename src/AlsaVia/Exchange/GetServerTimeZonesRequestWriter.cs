/*
 * Serializes a GetFreeBusyRequest into a server time zones request element. It writes an optional
 * wrapping element, the shared base request fields, an optional ReturnFullTimeZoneData flag and an
 * optional list of Id values. Instances are shared through GetOrCreate, so one writer serves every
 * request for a given name and namespace. Its base request writer is fixed at construction.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes a server time zones request from a GetFreeBusyRequest.
	/// </summary>
	internal class GetServerTimeZonesRequestWriter : ElementWriter<GetFreeBusyRequest> 
	{
		/// <summary>
		/// Set once in the constructor and reused on every WriteXml call.
		/// </summary>
		ExchangeElement2 requestWriter;

		public GetServerTimeZonesRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			// The base request fields are written inline because the element name is null.
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

/// <summary>
/// Looks up the writer under the key namespace + "/" + elementName, and builds and registers a new
/// one only when none is found. With a null elementName the key ends in a bare slash, because
/// concatenating null adds nothing.
/// </summary>
public static GetServerTimeZonesRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    GetServerTimeZonesRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<GetServerTimeZonesRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new GetServerTimeZonesRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, GetFreeBusyRequest getServerTimeZonesTypeObject) {
            // The wrapper is opened only for a non-null ElementName, with the prefix registered
            // for XmlNamespace. The matching check at the end must stay in step so that start and
            // end tags pair up.
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, getServerTimeZonesTypeObject);
            // ReturnFullTimeZoneData comes from IncludeDetails but is written only when
            // MergeOverlapping is true.
            if (getServerTimeZonesTypeObject.MergeOverlapping) {
                ValueWriter.WriteBoolean(xmlWriter, getServerTimeZonesTypeObject.IncludeDetails,
                                                    "ReturnFullTimeZoneData",
                                                    "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
            }
            // MailboxAddresses become Id elements inside Ids, and a null list leaves out Ids.
            if (null != getServerTimeZonesTypeObject.MailboxAddresses) {
                xmlWriter.WriteStartElement("m", "Ids",
                                            "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (string array in getServerTimeZonesTypeObject.MailboxAddresses) {
                    ValueWriter.WriteNullableString(xmlWriter, array,
                                                        "Id",
                                                        "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                // Closes Ids before the wrapper is closed below, which keeps the nesting intact.
                xmlWriter.WriteEndElement();
            }

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
