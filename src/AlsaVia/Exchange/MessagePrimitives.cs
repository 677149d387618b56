/*
 * Serializes a set of request objects to XML, with one writer class per request type, each derived
 * from ElementWriter. Each writer is obtained through a static GetOrCreate, which looks up a
 * registry under the key "namespace/elementName" and constructs and registers a new instance only
 * when the lookup returns null. WriteXml opens an optional wrapper element and lets a shared
 * ExchangeElement2 writer emit its part first. It then writes each child in a fixed order, handing
 * nested objects to other registry-backed writers and scalar values to ValueWriter, and finally
 * closes the wrapper. A null object reference or a false flag causes the matching child to be
 * skipped.
 */
using System;
using System.Xml;
using System.IO;

using AlsaVia.Exchange;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a SetClientExtensionRequest as the common ExchangeElement2 content followed by a
	/// PhoneCallId child built from the Extension value.
	/// </summary>
	internal class PhoneCallSerializer : ElementWriter<SetClientExtensionRequest>
	{
		/// <summary>
		/// Fetched once in the constructor and reused by every WriteXml call on this instance, so
		/// the lookup is not repeated per request.
		/// </summary>
		ExchangeElement2 baseWriter = null;
		/// <summary>
		/// Holds the last PhoneCallId writer fetched in WriteXml; it is reassigned on each call
		/// that has an Extension and is only used right after being set.
		/// </summary>
		PhoneCallIdSerializer phoneCallIdWriter = null;

		/// <summary>
		/// The base stores the name and namespace as ElementName and XmlNamespace. The
		/// ExchangeElement2 writer is requested with a null element name and this writer's
		/// namespace.
		/// </summary>
		public PhoneCallSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		/// <summary>
		/// The lookup key is the namespace, a slash and the element name. For namespace N and name
		/// "PhoneCall" the key is "N/PhoneCall", and a null name gives "N/" because C# concatenates
		/// null as an empty string. A writer is built and handed to the registry only when the
		/// lookup returns null.
		/// </summary>
		public static PhoneCallSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			PhoneCallSerializer retval = NamespacedObjectRegistry.FindObject<PhoneCallSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new PhoneCallSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		/// <summary>
		/// Output order is the optional start tag, then the ExchangeElement2 content, then the
		/// PhoneCallId child, then the end tag. Both tags are guarded by the same ElementName test,
		/// so a writer with a null name writes its children directly into whatever element the
		/// caller has open. The two tests must stay in step or the XML becomes unbalanced.
		/// </summary>
		public override void WriteXml( XmlWriter writer, SetClientExtensionRequest valueList )
		{
			if( this.ElementName != null )
			{
				// The wrapper prefix is looked up from the namespace registry, whereas the
				// collection wrappers elsewhere in this file use the literal prefix "m".
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			// Runs before any child, so the ExchangeElement2 output comes first inside the
			// wrapper. Moving this call changes the order of children in the output.
			baseWriter.WriteElement( writer, valueList );

			// With a null Extension no PhoneCallId element is written.
			if( valueList.Extension != null )
			{
				// The child writer is looked up on each call rather than in the constructor. Its
				// name and namespace are constants, so the registry key is the same every time.
				phoneCallIdWriter = PhoneCallIdSerializer.GetOrCreate( "PhoneCallId", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				phoneCallIdWriter.WriteXml( writer, valueList.Extension );
			}

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a GetAttachmentContentRequest as an ItemId child taken from Attachment, followed by a
	/// DialString child holding the ContentType string.
	/// </summary>
	internal class PlayOnPhoneSerializer : ElementWriter<GetAttachmentContentRequest>
	{
		ExchangeElement2 baseWriter = null;
		/// <summary>
		/// Holds the ItemId writer last fetched in WriteXml.
		/// </summary>
		ItemIdWriter itemIdWriter = null;

		public PlayOnPhoneSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static PlayOnPhoneSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			PlayOnPhoneSerializer retval = NamespacedObjectRegistry.FindObject<PlayOnPhoneSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new PlayOnPhoneSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetAttachmentContentRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			// The ItemId element is left out when Attachment is null, but DialString below is
			// still passed to ValueWriter because that call has no null check.
			if( valueList.Attachment != null )
			{
				itemIdWriter = ItemIdWriter.GetOrCreate( "ItemId", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				itemIdWriter.WriteXml( writer, valueList.Attachment );
			}

			// How a null ContentType is rendered is decided by ValueWriter.WriteString under
			// WriteOptions.Default2.
			ValueWriter.WriteString( writer, valueList.ContentType, "DialString", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2 );

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a GetMailTipsRequest as a SendingAs mailbox, then a Recipients list, then the
	/// MailTipsRequested enum, in that order.
	/// </summary>
	internal class MailTipsSerializer2 : ElementWriter<GetMailTipsRequest>
	{
		ExchangeElement2 baseWriter = null;
		/// <summary>
		/// Shared by the SendingAs step and the Recipients loop; after WriteXml it holds whichever
		/// MailboxSerializer was fetched last.
		/// </summary>
		MailboxSerializer mailboxWriter = null;

		public MailTipsSerializer2( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static MailTipsSerializer2 GetOrCreate( string elementName, string xmlNamespace )
		{
			MailTipsSerializer2 retval = NamespacedObjectRegistry.FindObject<MailTipsSerializer2>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new MailTipsSerializer2( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetMailTipsRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			if( valueList.Sender != null )
			{
				// SendingAs uses the messages namespace, while each recipient below uses the types
				// namespace. The two lookups therefore use different keys, and mailboxWriter is
				// reassigned between them.
				mailboxWriter = MailboxSerializer.GetOrCreate( "SendingAs", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				mailboxWriter.WriteXml( writer, valueList.Sender );
			}

			// A null list leaves out the Recipients element entirely, while a non-null empty list
			// still produces an empty Recipients element.
			if( valueList.Recipients != null )
			{
				writer.WriteStartElement( "m", "Recipients", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				foreach( MailboxAddress mailbox in valueList.Recipients )
				{
					// Fetched inside the loop, so a list of three recipients performs three
					// identical lookups and writes three Mailbox elements in list order.
					mailboxWriter = MailboxSerializer.GetOrCreate( "Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types" );
					mailboxWriter.WriteXml( writer, mailbox );
				}
				writer.WriteEndElement();
			}

			// MailTipsRequested is passed on every call and comes after the optional children.
			ValueWriter.WriteEnum( writer, valueList.MailTipTypes, "MailTipsRequested", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2 );

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a ResolveNamesRequest as two flag-like values, an optional ContactDataShape, a
	/// ParentFolderIds list of mixed folder identities and an UnresolvedEntry string.
	/// </summary>
	internal class ResolveNamesSerializer : ElementWriter<ResolveNamesRequest>
	{
		ExchangeElement2 baseWriter = null;
		/// <summary>
		/// There is one writer field per folder kind handled in the ParentFolderIds loop, and each
		/// holds the last instance fetched for its kind.
		/// </summary>
		DistinguishedFolderIdSerializer distinguishedFolderIdWriter = null;
		ItemIdentitySerializer folderIdWriter = null;

		public ResolveNamesSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static ResolveNamesSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			ResolveNamesSerializer retval = NamespacedObjectRegistry.FindObject<ResolveNamesSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new ResolveNamesSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, ResolveNamesRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			// ReturnFullContactData and SearchScope are passed with WriteOptions.NameOnly on every
			// call, unlike ContactDataShape below.
			ValueWriter.WriteBoolean( writer, valueList.ReturnFullContactData, "ReturnFullContactData", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly );

			ValueWriter.WriteEnum( writer, valueList.SearchScope, "SearchScope", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly );

			// ContactDataShape is passed only when ReturnResolutionCount is true; when it is false
			// the ShapeNames value is ignored.
			if( valueList.ReturnResolutionCount )
			{
				ValueWriter.WriteEnum( writer, valueList.ShapeNames, "ContactDataShape", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly );
			}

			// ItemShape supplies the folder list. Null skips the ParentFolderIds element, and an
			// empty list writes an empty one.
			if( valueList.ItemShape != null )
			{
				writer.WriteStartElement( "m", "ParentFolderIds", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				foreach( FolderIdentity folder in valueList.ItemShape )
				{
					// Dispatch compares exact runtime types, so only entries whose type is exactly
					// DistinguishedFolderIdentity or AliasEntry are written. An entry of any other
					// type, including a subclass, adds nothing. The two tests cannot both match
					// one object, so each entry yields at most one element. Entries must be
					// non-null because GetType is called on each.
					if( folder.GetType() == typeof( DistinguishedFolderIdentity ) )
					{
						distinguishedFolderIdWriter = DistinguishedFolderIdSerializer.GetOrCreate( "DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types" );
						// The cast through object compiles however the two types are related, and
						// it cannot fail at run time because the exact type was checked just
						// above.
						distinguishedFolderIdWriter.WriteXml( writer, ( DistinguishedFolderIdentity ) ( object ) folder );
					}
					if( folder.GetType() == typeof( AliasEntry ) )
					{
						folderIdWriter = ItemIdentitySerializer.GetOrCreate( "FolderId", "http://schemas.microsoft.com/exchange/services/2006/types" );
						folderIdWriter.WriteXml( writer, ( AliasEntry ) ( object ) folder );
					}
				}
				writer.WriteEndElement();
			}

			// UnresolvedEntry is the last child and is passed on every call, even when the folder
			// list was skipped.
			ValueWriter.WriteString( writer, valueList.UnresolvedName, "UnresolvedEntry", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2 );

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a GetPersonaRequest as the common content followed by a single MailboxSmtpAddress
	/// string taken from PersonaId.
	/// </summary>
	internal class MailboxSmtpAddressSerializer : ElementWriter<GetPersonaRequest>
	{
		ExchangeElement2 baseWriter = null;

		public MailboxSmtpAddressSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static MailboxSmtpAddressSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			MailboxSmtpAddressSerializer retval = NamespacedObjectRegistry.FindObject<MailboxSmtpAddressSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new MailboxSmtpAddressSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetPersonaRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			ValueWriter.WriteString( writer, valueList.PersonaId, "MailboxSmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2 );

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a GetServiceOwnerRequest as a TokenRequests list with one TokenRequest element per
	/// entry in Owners.
	/// </summary>
	internal class TokenRequestsSerializer : ElementWriter<GetServiceOwnerRequest>
	{
		ExchangeElement2 baseWriter = null;
		ClientAccessTokenSerializer2 tokenWriter = null;

		public TokenRequestsSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static TokenRequestsSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			TokenRequestsSerializer retval = NamespacedObjectRegistry.FindObject<TokenRequestsSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new TokenRequestsSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetServiceOwnerRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			// Null Owners leaves out the list. Two owners yield two TokenRequest elements, in the
			// types namespace, inside one TokenRequests wrapper.
			if( valueList.Owners != null )
			{
				writer.WriteStartElement( "m", "TokenRequests", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				foreach( TokenRequest t in valueList.Owners )
				{
					tokenWriter = ClientAccessTokenSerializer2.GetOrCreate( "TokenRequest", "http://schemas.microsoft.com/exchange/services/2006/types" );
					tokenWriter.WriteXml( writer, t );
				}
				writer.WriteEndElement();
			}

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a FindCategoryRequest as an optional AttachmentShape built from Paging, followed by
	/// an optional AttachmentIds list built from Categories.
	/// </summary>
	internal class AttachmentsShapeSerializer : ElementWriter<FindCategoryRequest>
	{
		ExchangeElement2 baseWriter = null;
		ItemResponseShapeSerializer shapeWriter = null;
		ItemIdOnlyWriter attachmentWriter = null;

		public AttachmentsShapeSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static AttachmentsShapeSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			AttachmentsShapeSerializer retval = NamespacedObjectRegistry.FindObject<AttachmentsShapeSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new AttachmentsShapeSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, FindCategoryRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			// AttachmentShape always precedes AttachmentIds, and each is skipped independently
			// when its source is null.
			if( valueList.Paging != null )
			{
				shapeWriter = ItemResponseShapeSerializer.GetOrCreate( "AttachmentShape", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				shapeWriter.WriteXml( writer, valueList.Paging );
			}

			if( valueList.Categories != null )
			{
				writer.WriteStartElement( "m", "AttachmentIds", "http://schemas.microsoft.com/exchange/services/2006/messages" );

				foreach( OccurrenceReference item in valueList.Categories )
				{
					// Each OccurrenceReference in Categories becomes one AttachmentId element in
					// the types namespace, fetched afresh per entry.
					attachmentWriter = ItemIdOnlyWriter.GetOrCreate( "AttachmentId", "http://schemas.microsoft.com/exchange/services/2006/types" );
					attachmentWriter.WriteXml( writer, item );
				}

				writer.WriteEndElement();
			}

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a GetRoleRequest as a Properties list of plain strings from RoleNames, followed by an
	/// Identity string from Mailbox.
	/// </summary>
	internal class PropertiesSerializer : ElementWriter<GetRoleRequest>
	{
		ExchangeElement2 baseWriter = null;

		public PropertiesSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static PropertiesSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			PropertiesSerializer retval = NamespacedObjectRegistry.FindObject<PropertiesSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new PropertiesSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetRoleRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			if( valueList.RoleNames != null )
			{
				writer.WriteStartElement( "m", "Properties", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				// Each role name becomes its own String element in the types namespace, so the
				// names "a" and "b" give two String children in list order.
				foreach( string roleName in valueList.RoleNames )
				{
					ValueWriter.WriteString( writer, roleName, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2 );
				}
				writer.WriteEndElement();
			}

			// Identity is passed after the list on every call, even when RoleNames is null and no
			// Properties element was written.
			ValueWriter.WriteString( writer, valueList.Mailbox, "Identity", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2 );

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a GetAvailabilityRequest as the common content followed by one
	/// ExternalDirectoryObjectId string taken from Mailbox.
	/// </summary>
	internal class ExternalDirectoryObjectIdSerializer : ElementWriter<GetAvailabilityRequest>
	{
		ExchangeElement2 baseWriter = null;

		public ExternalDirectoryObjectIdSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static ExternalDirectoryObjectIdSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			ExternalDirectoryObjectIdSerializer retval = NamespacedObjectRegistry.FindObject<ExternalDirectoryObjectIdSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new ExternalDirectoryObjectIdSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetAvailabilityRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			ValueWriter.WriteString( writer, valueList.Mailbox, "ExternalDirectoryObjectId", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2 );

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a GetAppSubscriptionRequest as an Association child from Subscription and a Master
	/// child from Filter, each only when its source is set.
	/// </summary>
	internal class ConversationAssociationSerializer : ElementWriter<GetAppSubscriptionRequest>
	{
		ExchangeElement2 baseWriter = null;
		GroupMembershipWriter associationWriter = null;
		MailboxInfoSerializer masterWriter = null;

		public ConversationAssociationSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static ConversationAssociationSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			ConversationAssociationSerializer retval = NamespacedObjectRegistry.FindObject<ConversationAssociationSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new ConversationAssociationSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetAppSubscriptionRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			if( valueList.Subscription != null )
			{
				associationWriter = GroupMembershipWriter.GetOrCreate( "Association", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				// The association goes through WriteContent, while Master below goes through
				// WriteXml. Association always comes before Master in the output.
				associationWriter.WriteContent( writer, valueList.Subscription );
			}

			if( valueList.Filter != null )
			{
				masterWriter = MailboxInfoSerializer.GetOrCreate( "Master", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				masterWriter.WriteXml( writer, valueList.Filter );
			}

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a GetMailboxPolicyRequest as a PersonaId built from PolicyShape, followed by an
	/// EmailAddress mailbox built from Mailbox.
	/// </summary>
	internal class PersonaSerializer : ElementWriter<GetMailboxPolicyRequest>
	{
		ExchangeElement2 baseWriter = null;
		ItemIdWriter personaIdWriter = null;
		MailboxSerializer mailboxWriter = null;

		public PersonaSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static PersonaSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			PersonaSerializer retval = NamespacedObjectRegistry.FindObject<PersonaSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new PersonaSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetMailboxPolicyRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			if( valueList.PolicyShape != null )
			{
				// Both children use the messages namespace. Either one is left out when its source
				// is null, and the other is still written.
				personaIdWriter = ItemIdWriter.GetOrCreate( "PersonaId", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				personaIdWriter.WriteXml( writer, valueList.PolicyShape );
			}

			if( valueList.Mailbox != null )
			{
				mailboxWriter = MailboxSerializer.GetOrCreate( "EmailAddress", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				mailboxWriter.WriteXml( writer, valueList.Mailbox );
			}

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a GetItemInfoRequest as a ParentItemId from ItemShape, followed by an Attachments
	/// list whose entries are written as FileAttachment or ItemAttachment according to their
	/// runtime type.
	/// </summary>
	internal class CreateAttachmentSerializer : ElementWriter<GetItemInfoRequest>
	{
		ExchangeElement2 baseWriter = null;
		ItemIdWriter parentItemIdWriter = null;
		/// <summary>
		/// Each of these fields serves one attachment kind in the loop and holds the writer last
		/// fetched for it.
		/// </summary>
		ContactPhotoAttachmentSerializer fileAttachmentWriter = null;
		ItemAttachmentSerializer itemAttachmentWriter = null;

		public CreateAttachmentSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static CreateAttachmentSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			CreateAttachmentSerializer retval = NamespacedObjectRegistry.FindObject<CreateAttachmentSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new CreateAttachmentSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetItemInfoRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			// The parent item id is written before the attachment list, and it is skipped when
			// ItemShape is null.
			if( valueList.ItemShape != null )
			{
				parentItemIdWriter = ItemIdWriter.GetOrCreate( "ParentItemId", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				parentItemIdWriter.WriteXml( writer, valueList.ItemShape );
			}

			if( valueList.ItemIds != null )
			{
				writer.WriteStartElement( "m", "Attachments", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				foreach( AttachmentBase item in valueList.ItemIds )
				{
					// Dispatch uses exact runtime types. A FileAttachment or an ItemAttachment
					// produces one element, an entry of any other AttachmentBase type produces
					// none, and a null entry throws from GetType.
					if( item.GetType() == typeof( FileAttachment ) )
					{
						// These attachment writers come from GetCached rather than GetOrCreate,
						// and they are fetched again for every matching entry.
						fileAttachmentWriter = ContactPhotoAttachmentSerializer.GetCached( "FileAttachment", "http://schemas.microsoft.com/exchange/services/2006/types" );
						fileAttachmentWriter.WriteXml( writer, ( FileAttachment ) ( object ) item );
					}
					if( item.GetType() == typeof( ItemAttachment ) )
					{
						itemAttachmentWriter = ItemAttachmentSerializer.GetCached( "ItemAttachment", "http://schemas.microsoft.com/exchange/services/2006/types" );
						itemAttachmentWriter.WriteXml( writer, ( ItemAttachment ) ( object ) item );
					}
				}
				writer.WriteEndElement();
			}

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}
	
	/// <summary>
	/// Writes a GetCategoryRequest as an AttachmentIds list with one AttachmentId per Categories
	/// entry. It performs the same list step as AttachmentsShapeSerializer but without the
	/// AttachmentShape child.
	/// </summary>
	internal class AttachmentIdsSerializer : ElementWriter<GetCategoryRequest>
	{
		ExchangeElement2 baseWriter = null;
		ItemIdOnlyWriter attachmentWriter = null;

		public AttachmentIdsSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static AttachmentIdsSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			AttachmentIdsSerializer retval = NamespacedObjectRegistry.FindObject<AttachmentIdsSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new AttachmentIdsSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetCategoryRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			if( valueList.Categories != null )
			{
				writer.WriteStartElement( "m", "AttachmentIds", "http://schemas.microsoft.com/exchange/services/2006/messages" );

				foreach( OccurrenceReference item in valueList.Categories )
				{
					attachmentWriter = ItemIdOnlyWriter.GetOrCreate( "AttachmentId", "http://schemas.microsoft.com/exchange/services/2006/types" );
					attachmentWriter.WriteXml( writer, item );
				}

				writer.WriteEndElement();
			}

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a FindInsightsRequest as up to seven children in fixed order: PersonaShape,
	/// IndexedPageItemView, Restriction, AggregationRestriction, SortOrder, ParentFolderId and
	/// QueryString.
	/// </summary>
	internal class FindPeopleSerializer : ElementWriter<FindInsightsRequest>
	{
		ExchangeElement2 baseWriter = null;
		ItemShapeWriter personaShapeWriter = null;
		OffsetBasePointSerializer pageViewWriter = null;
		/// <summary>
		/// Used for both Restriction and AggregationRestriction, so after a call it holds whichever
		/// writer was fetched last.
		/// </summary>
		RestrictionWriter restrictionWriter = null;
		SortOrderWriter sortWriter = null;
		TargetFolderIdWriter parentFolderWriter = null;

		public FindPeopleSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static FindPeopleSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			FindPeopleSerializer retval = NamespacedObjectRegistry.FindObject<FindPeopleSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new FindPeopleSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, FindInsightsRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			if( valueList.Paging != null )
			{
				personaShapeWriter = ItemShapeWriter.GetOrCreate( "PersonaShape", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				personaShapeWriter.WriteContent( writer, valueList.Paging );
			}

			if( valueList.Filter != null )
			{
				// The IndexedPageItemView writer is obtained through Create rather than
				// GetOrCreate, and it receives the Filter value.
				pageViewWriter = OffsetBasePointSerializer.Create( "IndexedPageItemView", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				pageViewWriter.WriteXml( writer, valueList.Filter );
			}

			if( valueList.StartFolder != null )
			{
				restrictionWriter = RestrictionWriter.GetOrCreate( "Restriction", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				restrictionWriter.WriteXml( writer, valueList.StartFolder );
			}

			// EndFolder uses the same RestrictionWriter type as StartFolder but under the
			// AggregationRestriction name, which gives a separate registry key in the messages
			// namespace.
			if( valueList.EndFolder != null )
			{
				restrictionWriter = RestrictionWriter.GetOrCreate( "AggregationRestriction", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				restrictionWriter.WriteXml( writer, valueList.EndFolder );
			}

			// SearchScope holds the sort fields. Each SortOrder is written as a FieldOrder through
			// WriteContent, all inside one SortOrder wrapper.
			if( valueList.SearchScope != null )
			{
				writer.WriteStartElement( "m", "SortOrder", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				foreach( SortOrder item in valueList.SearchScope )
				{
					sortWriter = SortOrderWriter.GetOrCreate( "FieldOrder", "http://schemas.microsoft.com/exchange/services/2006/types" );
					sortWriter.WriteContent( writer, item );
				}
				writer.WriteEndElement();
			}

			if( valueList.FolderId != null )
			{
				parentFolderWriter = TargetFolderIdWriter.Create( "ParentFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				parentFolderWriter.WriteXml( writer, valueList.FolderId );
			}

			// QueryString is the final child and is passed on every call.
			ValueWriter.WriteString( writer, valueList.Query, "QueryString", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2 );

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a GetStatisticsRequest as a ConversationActions list with one ConversationAction per
	/// entry in Statistics.
	/// </summary>
	internal class ConversationActionsSerializer : ElementWriter<GetStatisticsRequest>
	{
		ExchangeElement2 baseWriter = null;
		ConversationActionWriter actionWriter = null;

		public ConversationActionsSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static ConversationActionsSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			ConversationActionsSerializer retval = NamespacedObjectRegistry.FindObject<ConversationActionsSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new ConversationActionsSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, GetStatisticsRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			if( valueList.Statistics != null )
			{
				writer.WriteStartElement( "m", "ConversationActions", "http://schemas.microsoft.com/exchange/services/2006/messages" );

				// Each entry goes through WriteContent on the types-namespace ConversationAction
				// writer; a null Statistics leaves out the wrapper.
				foreach( ConversationAction item in valueList.Statistics )
				{
					actionWriter = ConversationActionWriter.GetOrCreate( "ConversationAction", "http://schemas.microsoft.com/exchange/services/2006/types" );
					actionWriter.WriteContent( writer, item );
				}

				writer.WriteEndElement();
			}

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Writes a FindConversationsRequest. Several children depend on boolean flags rather than null
	/// checks, and the paging view is chosen by the runtime type of ParentFolder.
	/// </summary>
	internal class FindConversationSerializer : ElementWriter<FindConversationsRequest>
	{
		ExchangeElement2 baseWriter = null;
		/// <summary>
		/// At most one of the two view writers is used per call, chosen by the exact type of
		/// ParentFolder.
		/// </summary>
		OffsetBasePointSerializer indexedViewWriter = null;
		IndexedPagingWriter seekViewWriter = null;
		SortOrderWriter sortWriter = null;
		TargetFolderIdWriter parentFolderWriter = null;
		SearchOptionsWriter queryWriter = null;
		FolderShapeWriter conversationShapeWriter = null;

		public FindConversationSerializer( string elementName, string xmlNamespace )
			: base( elementName, xmlNamespace )
		{
			baseWriter = ExchangeElement2.GetOrCreate( null, xmlNamespace );
		}

		public static FindConversationSerializer GetOrCreate( string elementName, string xmlNamespace )
		{
			FindConversationSerializer retval = NamespacedObjectRegistry.FindObject<FindConversationSerializer>( xmlNamespace + '/' + elementName );
			if( retval == null )
			{
				retval = new FindConversationSerializer( elementName, xmlNamespace );
				NamespacedObjectRegistry.RegisterObject( retval );
			}

			return retval;
		}

		public override void WriteXml( XmlWriter writer, FindConversationsRequest valueList )
		{
			if( this.ElementName != null )
			{
				writer.WriteStartElement( XmlNamespaceRegistry.GetPrefixForNamespace( this.XmlNamespace ), this.ElementName, this.XmlNamespace );
			}

			baseWriter.WriteElement( writer, valueList );

			// Traversal is passed only when IncludeArchive is true, and ViewFilter below only when
			// IncludeDuplicates is true. With both flags false, neither enum reaches ValueWriter.
			if( valueList.IncludeArchive )
			{
				ValueWriter.WriteEnum( writer, valueList.Traversal, "Traversal", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly );
			}

			if( valueList.IncludeDuplicates )
			{
				ValueWriter.WriteEnum( writer, valueList.Filter, "ViewFilter", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly );
			}

			// An IndexRange produces IndexedPageItemView and an IndexedRange produces
			// SeekToConditionPageItemView. A ParentFolder of any other exact type writes no view,
			// and a null ParentFolder skips both tests.
			if( valueList.ParentFolder != null )
			{
				if( valueList.ParentFolder.GetType() == typeof( IndexRange ) )
				{
					indexedViewWriter = OffsetBasePointSerializer.Create( "IndexedPageItemView", "http://schemas.microsoft.com/exchange/services/2006/messages" );
					indexedViewWriter.WriteXml( writer, ( IndexRange ) ( object ) valueList.ParentFolder );
				}
				if( valueList.ParentFolder.GetType() == typeof( IndexedRange ) )
				{
					seekViewWriter = IndexedPagingWriter.GetOrCreate( "SeekToConditionPageItemView", "http://schemas.microsoft.com/exchange/services/2006/messages" );
					seekViewWriter.WriteXml( writer, ( IndexedRange ) ( object ) valueList.ParentFolder );
				}
			}

			// Sort fields are written exactly as in FindPeopleSerializer: each entry becomes a
			// FieldOrder inside one SortOrder wrapper.
			if( valueList.SearchScope != null )
			{
				writer.WriteStartElement( "m", "SortOrder", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				foreach( SortOrder reqItem in valueList.SearchScope )
				{
					sortWriter = SortOrderWriter.GetOrCreate( "FieldOrder", "http://schemas.microsoft.com/exchange/services/2006/types" );
					sortWriter.WriteContent( writer, reqItem );
				}
				writer.WriteEndElement();
			}

			if( valueList.FolderId != null )
			{
				parentFolderWriter = TargetFolderIdWriter.Create( "ParentFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				parentFolderWriter.WriteXml( writer, valueList.FolderId );
			}

			// MailboxScope depends on IncludeHidden and, unlike the other enums in this method, is
			// passed with WriteOptions.Default2 instead of NameOnly.
			if( valueList.IncludeHidden )
			{
				ValueWriter.WriteEnum( writer, valueList.SearchLocation, "MailboxScope", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2 );
			}

			// Paging feeds the QueryString element, and ConversationShape is the last child, so
			// the query comes after the parent folder and before the shape.
			if( valueList.Paging != null )
			{
				queryWriter = SearchOptionsWriter.GetOrCreate( "QueryString", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				queryWriter.WriteContent( writer, valueList.Paging );
			}

			if( valueList.ConversationShape != null )
			{
				conversationShapeWriter = FolderShapeWriter.GetOrCreate( "ConversationShape", "http://schemas.microsoft.com/exchange/services/2006/messages" );
				conversationShapeWriter.WriteContent( writer, valueList.ConversationShape );
			}

			if( this.ElementName != null )
			{
				writer.WriteEndElement();
			}
		}
	}
}
