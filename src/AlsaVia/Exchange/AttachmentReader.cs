/*
 * Fills an AttachmentBase from an attachment element's children, matched by local name in a
 * switch; unknown names are ignored. Each text value lands in the property its case assigns: Name
 * in AttachmentId, ContentType in Name, ContentId in ContentType, ContentLocation in ContentId,
 * Size in Size, LastModifiedTime in LastModified and IsInline in IsDownloadable. The nested
 * AttachmentId element is read through a ParentRootItemReader into Occurrence.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class AttachmentReader : ElementReader<AttachmentBase>
	{
		/// <summary>
		/// Holds the ParentRootItemReader fetched for AttachmentId; it is looked up again and
		/// reassigned on every AttachmentId match rather than at construction.
		/// </summary>
		private ParentRootItemReader attachmentIdReader;

		public AttachmentReader (string name) : base (name)
		{
		}

		public static AttachmentReader GetOrCreate(string name)
		{
			AttachmentReader attachmentReader = ElementObjectRegistry.FindElement<AttachmentReader>(name);
			if (attachmentReader == null)
			{
				attachmentReader = new AttachmentReader(name);
				ElementObjectRegistry.RegisterElement(attachmentReader);
			}
			return attachmentReader;
		}

		public override void ReadContent(XmlReader reader, AttachmentBase attachment)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					switch (localName)
					{
						case "AttachmentId":
							this.attachmentIdReader = ParentRootItemReader.GetInstance("AttachmentId");
							// ReadSubtree hands the nested reader only this element and its
							// descendants; SkipAttributesOfElement is then called with the same
							// element name on the outer reader.
							attachment.Occurrence = this.attachmentIdReader.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "AttachmentId");
							break;
						case "Name":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								attachment.AttachmentId = value;
							}
							break;
						case "ContentType":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value2 = reader.Value;
								attachment.Name = value2;
							}
							break;
						case "ContentId":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value3 = reader.Value;
								attachment.ContentType = value3;
							}
							break;
						case "ContentLocation":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value4 = reader.Value;
								attachment.ContentId = value4;
							}
							break;
						// Size goes through Convert.ToInt32, so "1024" gives 1024 and IsInline is
						// set true as its flag; text outside the Int32 range throws
						// OverflowException.
						case "Size":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value5 = reader.Value;
								attachment.Size = Convert.ToInt32(value5);
								attachment.IsInline = true;
							}
							break;
						case "LastModifiedTime":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value6 = reader.Value;
								// Like Size, LastModifiedTime and IsInline set a companion flag
								// (IsContactPhoto, IsHidden) to true only when a non-empty value
								// was read.
								attachment.LastModified = Convert.ToDateTime(value6);
								attachment.IsContactPhoto = true;
							}
							break;
						case "IsInline":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value7 = reader.Value;
								attachment.IsDownloadable = Convert.ToBoolean(value7);
								attachment.IsHidden = true;
							}
							break;
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
