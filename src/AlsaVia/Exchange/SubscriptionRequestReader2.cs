using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// A concrete implementation of <see cref="ElementReader{T}" />,
	/// which deserializes a <see cref="GetCustomDataRequest" /> from XML.
	/// </summary>
	/// 
	/// <remarks>
	/// <para>
	/// This class is a singleton object, which can be retrieved via <see cref="GetInstance" />.
	/// </para>
	/// </remarks>
	internal class SubscriptionRequestReader2 : ElementReader<GetCustomDataRequest>
	{
		/// <summary>
		/// Fallback reader for unnamed children; the three fields below hold the nested readers
		/// used last.
		/// </summary>
		private ReaderBase other;
		private PushSubscriptionReader pushSubscriptionReader;
		private PullSubscriptionReader pullSubscriptionReader;
		private SubscriptionRequestReader streamingSubscriptionReader;
		
		/// <summary>
		/// Initializes the processor.
		/// </summary>
		/// <param name="key">A unique key to the object for the table.</param>
		public SubscriptionRequestReader2(string key)
			: base(key)
		{
			// Only the fallback reader is set here; nested readers are fetched when their element
			// first appears.
			other = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns an instance of the singleton object <see cref="SubscriptionRequestReader2" /> with the indicated key.
		/// </summary>
		/// <param name="key">A unique key to the object.</param>
		/// <returns>A singleton object.</returns>
		public static SubscriptionRequestReader2 GetInstance(string key)
		{
			// Creates and registers the reader only when none exists for the key.
			SubscriptionRequestReader2 p = ElementObjectRegistry.FindElement<SubscriptionRequestReader2>(key);
			if (p == null)
			{
				p = new SubscriptionRequestReader2(key);
				ElementObjectRegistry.RegisterElement(p);
			}
			return p;
		}

		/// <summary>
		/// Method that deserializes a <see cref="GetCustomDataRequest" /> XML element.
		/// </summary>
		/// <param name="xmlReader">The <see cref="XmlReader" /> with which to read the XML element.</param>
		/// <param name="xmlObject">The uninitalized object to fill.</param>
		public override void ReadContent(XmlReader xmlReader, GetCustomDataRequest xmlObject)
		{
			// When this returns true, moves past the start tag to the first child.
			if (this.ReadUntilElement(xmlReader))
			{
				this.AdvanceReader(xmlReader);
			}

			// The body runs at least once.
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					switch (xmlReader.LocalName)
					{
						case "PushSubscriptionRequest":
							// GetOrCreate returns the shared reader for this key, so this field
							// only caches it.
							pushSubscriptionReader = PushSubscriptionReader.GetOrCreate("PushSubscriptionRequest");
							// All three cases write Payload, so when several of these children
							// appear, the last one read wins.
							xmlObject.Payload = pushSubscriptionReader.CreateAndRead(xmlReader.ReadSubtree());
							// Called after the subtree read, so the outer reader's position comes
							// after the nested element before the loop advances.
							SkipAttributesOfElement(xmlReader, "PushSubscriptionRequest");
							break;
						case "PullSubscriptionRequest":
							// Same pattern as the push case, using the reader for the pull
							// element.
							pullSubscriptionReader = PullSubscriptionReader.GetOrCreate("PullSubscriptionRequest");
							xmlObject.Payload = pullSubscriptionReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "PullSubscriptionRequest");
							break;
						case "StreamingSubscriptionRequest":
							// The streaming element is read by SubscriptionRequestReader under its
							// own key.
							streamingSubscriptionReader = SubscriptionRequestReader.GetOrCreate("StreamingSubscriptionRequest");
							xmlObject.Payload = streamingSubscriptionReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "StreamingSubscriptionRequest");
							break;
						default:
							{
								// Any other child goes to the shared fallback reader.
								other.ReadCommonElement(xmlReader, xmlObject);
							}
							break;
					}
				}

				// The reader advances only when this reader has an element name.
				if (this.HasElementName)
				{
					this.AdvanceReader(xmlReader);
				}
			}
			while (this.CanReadElement(xmlReader));
		}
	}
}
