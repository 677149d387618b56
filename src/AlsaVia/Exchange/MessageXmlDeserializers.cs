/*
 * Defines twenty-five XML element readers, each an ElementReader over its own ResponseKind type,
 * that walk the nodes of one element with an XmlReader and pass each element or attribute node,
 * together with the response object, to a ResponseBodyReader. A caller gets a reader from the
 * class's static GetOrCreate, which looks the name up in ElementObjectRegistry and builds and
 * registers a reader only when none is found. The caller then calls ReadContent with an XmlReader
 * and the response to fill. ReadContent lets the base's ReadUntilElement decide whether to advance
 * first, then loops over nodes, advancing when HasElementName holds and stopping when
 * CanReadElement returns false. The classes differ only in their name and the response type they
 * fill, and none of them writes to the response itself.
 */
using System.Xml;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Reads an element into a ResponseKindI by forwarding its element and attribute nodes to a
	/// ResponseBodyReader. Every class below repeats this code and differs only in the response
	/// type it fills, so a change to the loop here has to be repeated in each to keep them alike.
	/// </summary>
	internal class ExchangeSectionReader : ElementReader<ResponseKindI> {
		/// <summary>
		/// Assigned only in the constructor and read on every forwarded node; ReadContent never
		/// reassigns it, so each call on one instance goes to the same body reader.
		/// </summary>
		private ResponseBodyReader bodyReader;

		/// <summary>
		/// The body reader is fetched once here and kept for the life of this instance, so
		/// ReadContent does no lookup on each call.
		/// </summary>
		public ExchangeSectionReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		/// <summary>
		/// Returns the reader FindElement finds under elementName, or builds and registers a new
		/// one. Repeated calls with one name therefore get the registered instance rather than a
		/// fresh reader each time.
		/// </summary>
		static public ExchangeSectionReader GetOrCreate(string elementName) {
			// FindElement is generic, so its result is already typed as ExchangeSectionReader and
			// needs no cast; a null result is the only case that leads to construction.
			ExchangeSectionReader reader = ElementObjectRegistry.FindElement<ExchangeSectionReader>(elementName);
			if (reader == null) {
				reader = new ExchangeSectionReader(elementName);
				// Registration happens before the return, so the next GetOrCreate for this name
				// finds this instance instead of building a second one.
				ElementObjectRegistry.RegisterElement(reader);
			}
			// On both paths the returned reader is the one now held by the registry under this
			// name, whether it was found or just registered.
			return reader;
		}

		/// <summary>
		/// Works on the node xmlReader is on at entry and keeps going until CanReadElement returns false.
		/// The reader is left wherever that last call puts it.
		/// </summary>
		public override void ReadContent(XmlReader xmlReader, ResponseKindI response) {
			// When ReadUntilElement reports true, AdvanceReader is applied once before any node is forwarded.
			// This runs apart from the per-node HasElementName check inside the loop.
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			// A do-while makes the node current at entry get examined before CanReadElement is first
			// called. An element or attribute there is forwarded even if CanReadElement would return
			// false at once.
			do {
				// Only element and attribute nodes go to the body reader. Text, whitespace,
				// comment and end-tag nodes are passed over here without being forwarded.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					// The same response object is handed on for every node, so anything the body
					// reader records from this element's nodes goes onto that one instance. This
					// class sets nothing on it itself.
					bodyReader.ReadContent(xmlReader, response);
				}
				// HasElementName is tested after every node, forwarded or not. So AdvanceReader can run once
				// per pass of the loop, not only in the check before the loop.
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindII. Keep its loop, node filter
	/// and registration in step with that class.
	/// </summary>
	internal class ExchangeHeaderReader : ElementReader<ResponseKindII> {
		/// <summary>
		/// Filled once by the constructor and read by ReadContent for each element or attribute
		/// node it forwards; nothing else in the class assigns it.
		/// </summary>
		private ResponseBodyReader bodyReader;

		public ExchangeHeaderReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		/// <summary>
		/// Example: the first GetOrCreate for a name finds nothing, so it constructs a reader and
		/// registers it; a second call with that name returns the registered instance, and its
		/// constructor does not run again.
		/// </summary>
		static public ExchangeHeaderReader GetOrCreate(string elementName) {
			ExchangeHeaderReader reader = ElementObjectRegistry.FindElement<ExchangeHeaderReader>(elementName);
			if (reader == null) {
				reader = new ExchangeHeaderReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		/// <summary>
		/// The ResponseKindII passed in is never read or replaced here; it goes unchanged to
		/// bodyReader.ReadContent on each forwarded node, so even a null response reaches the body
		/// reader as given.
		/// </summary>
		public override void ReadContent(XmlReader xmlReader, ResponseKindII response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				// XmlReader.Read does not stop on attribute nodes, so the Attribute branch matches
				// only when the reader sits on an attribute, as after MoveToAttribute; on a plain
				// Read walk, element nodes are the only ones forwarded.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindIII.
	/// </summary>
	internal class ExchangeBodyReader : ElementReader<ResponseKindIII> {
		private ResponseBodyReader bodyReader;

		/// <summary>
		/// elementName goes only to the ElementReader base, which supplies the HasElementName,
		/// ReadUntilElement and CanReadElement members that ReadContent uses; this class keeps no
		/// name of its own.
		/// </summary>
		public ExchangeBodyReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		/// <summary>
		/// A reader built with new directly is not registered, so a later GetOrCreate for that name
		/// builds and registers another; registration happens only on this path.
		/// </summary>
		static public ExchangeBodyReader GetOrCreate(string elementName) {
			ExchangeBodyReader reader = ElementObjectRegistry.FindElement<ExchangeBodyReader>(elementName);
			if (reader == null) {
				reader = new ExchangeBodyReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindIII response) {
			// If ReadUntilElement returns false, nothing is advanced and the loop begins on
			// whatever node the reader was on at entry.
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			// Trace with the reader on an Element at entry and ReadUntilElement false: that
			// element is forwarded, HasElementName decides whether AdvanceReader runs, then
			// CanReadElement decides whether a second pass happens, so at least one node is
			// examined.
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindIV.
	/// </summary>
	internal class ExchangeFooterReader : ElementReader<ResponseKindIV> {
		private ResponseBodyReader bodyReader;

		public ExchangeFooterReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		/// <summary>
		/// The lookup and the construction both use elementName, so a reader built here carries the
		/// same name it was requested under.
		/// </summary>
		static public ExchangeFooterReader GetOrCreate(string elementName) {
			ExchangeFooterReader reader = ElementObjectRegistry.FindElement<ExchangeFooterReader>(elementName);
			if (reader == null) {
				reader = new ExchangeFooterReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindIV response) {
			// AdvanceReader can run up to twice before CanReadElement is first checked: once here
			// and once at the end of the first pass if HasElementName holds.
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindV.
	/// </summary>
	internal class ExchangeAddressReader : ElementReader<ResponseKindV> {
		/// <summary>
		/// The only field of this class; ReadContent reads it but never reassigns it, so repeated
		/// calls on the registered instance all reach the same body reader.
		/// </summary>
		private ResponseBodyReader bodyReader;

		public ExchangeAddressReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeAddressReader GetOrCreate(string elementName) {
			ExchangeAddressReader reader = ElementObjectRegistry.FindElement<ExchangeAddressReader>(elementName);
			if (reader == null) {
				reader = new ExchangeAddressReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		/// <summary>
		/// Exceptions from ReadUntilElement, AdvanceReader, CanReadElement or the body reader are
		/// not caught here. A failure leaves the XmlReader at the position it had reached and
		/// leaves on response whatever the body reader had recorded up to then.
		/// </summary>
		public override void ReadContent(XmlReader xmlReader, ResponseKindV response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindVI.
	/// </summary>
	internal class ExchangeContactReader : ElementReader<ResponseKindVI> {
		private ResponseBodyReader bodyReader;

		public ExchangeContactReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeContactReader GetOrCreate(string elementName) {
			// A null from FindElement is the only case that leads to construction and
			// registration; any non-null result is returned as found.
			ExchangeContactReader reader = ElementObjectRegistry.FindElement<ExchangeContactReader>(elementName);
			if (reader == null) {
				reader = new ExchangeContactReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindVI response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				// Both NodeType tests are made on each pass after any AdvanceReader from the pass
				// before, so they judge the node the reader is on now, not the node at entry.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindVII.
	/// </summary>
	internal class ExchangeMessageReader : ElementReader<ResponseKindVII> {
		private ResponseBodyReader bodyReader;

		/// <summary>
		/// Each instance calls GetInstance(null) for itself. Whether instances end up sharing one
		/// body reader depends on what GetInstance returns, not on anything in this class.
		/// </summary>
		public ExchangeMessageReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeMessageReader GetOrCreate(string elementName) {
			ExchangeMessageReader reader = ElementObjectRegistry.FindElement<ExchangeMessageReader>(elementName);
			if (reader == null) {
				reader = new ExchangeMessageReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindVII response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			// The loop ends only when CanReadElement returns false; this method keeps no count or
			// depth of its own.
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindVIII.
	/// </summary>
	internal class ExchangeAttachmentReader : ElementReader<ResponseKindVIII> {
		private ResponseBodyReader bodyReader;

		public ExchangeAttachmentReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		/// <summary>
		/// ElementObjectRegistry is reached statically, so a reader registered here can be found by
		/// later GetOrCreate calls for the name from any caller, not only from this one.
		/// </summary>
		static public ExchangeAttachmentReader GetOrCreate(string elementName) {
			ExchangeAttachmentReader reader = ElementObjectRegistry.FindElement<ExchangeAttachmentReader>(elementName);
			if (reader == null) {
				reader = new ExchangeAttachmentReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindVIII response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				// HasElementName is not handed the XmlReader, unlike ReadUntilElement,
				// AdvanceReader and CanReadElement, which are all given the reader.
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindIX.
	/// </summary>
	internal class ExchangeRecipientReader : ElementReader<ResponseKindIX> {
		/// <summary>
		/// Set once per instance in the constructor; all readers of this class obtained through
		/// GetOrCreate for one name share a single instance and therefore this single field.
		/// </summary>
		private ResponseBodyReader bodyReader;

		public ExchangeRecipientReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeRecipientReader GetOrCreate(string elementName) {
			ExchangeRecipientReader reader = ElementObjectRegistry.FindElement<ExchangeRecipientReader>(elementName);
			if (reader == null) {
				reader = new ExchangeRecipientReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		/// <summary>
		/// Because GetOrCreate hands back one registered instance per name, this method may run
		/// many times on the same object; the arguments and the XmlReader's position are the only
		/// data that change from one call to the next.
		/// </summary>
		public override void ReadContent(XmlReader xmlReader, ResponseKindIX response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindX.
	/// </summary>
	internal class ExchangeFolderReader : ElementReader<ResponseKindX> {
		private ResponseBodyReader bodyReader;

		public ExchangeFolderReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		/// <summary>
		/// elementName is both the key given to FindElement and the name given to a newly built
		/// reader, so the registered reader carries the name it was requested under.
		/// </summary>
		static public ExchangeFolderReader GetOrCreate(string elementName) {
			ExchangeFolderReader reader = ElementObjectRegistry.FindElement<ExchangeFolderReader>(elementName);
			if (reader == null) {
				reader = new ExchangeFolderReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindX response) {
			// The check before the loop and the check inside it call the same AdvanceReader, so
			// any change to how advancing works affects both places at once.
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				// Each forwarded node is a separate bodyReader.ReadContent call on the same
				// ResponseKindX, so what one node records stays on the response when the next node
				// is handed over.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXI.
	/// </summary>
	internal class ExchangeRuleReader : ElementReader<ResponseKindXI> {
		private ResponseBodyReader bodyReader;

		public ExchangeRuleReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		/// <summary>
		/// Calls with two different names each do their own lookup, so GetOrCreate("a") and
		/// GetOrCreate("b") yield two readers, each with its own bodyReader field.
		/// </summary>
		static public ExchangeRuleReader GetOrCreate(string elementName) {
			ExchangeRuleReader reader = ElementObjectRegistry.FindElement<ExchangeRuleReader>(elementName);
			if (reader == null) {
				reader = new ExchangeRuleReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		/// <summary>
		/// Trace with entry on an Element and ReadUntilElement true: AdvanceReader runs first, then
		/// the loop tests the node it moved to. The entry node is forwarded only if AdvanceReader
		/// left the reader on it.
		/// </summary>
		public override void ReadContent(XmlReader xmlReader, ResponseKindXI response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXII.
	/// </summary>
	internal class ExchangeCalendarReader : ElementReader<ResponseKindXII> {
		private ResponseBodyReader bodyReader;

		public ExchangeCalendarReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		/// <summary>
		/// Nothing in this method checks elementName; it is passed as given to FindElement and,
		/// when nothing is found, to the constructor.
		/// </summary>
		static public ExchangeCalendarReader GetOrCreate(string elementName) {
			ExchangeCalendarReader reader = ElementObjectRegistry.FindElement<ExchangeCalendarReader>(elementName);
			if (reader == null) {
				reader = new ExchangeCalendarReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindXII response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				// Comment, processing-instruction, whitespace and end-tag nodes fail this test, so
				// on such a node the pass does no forwarding and goes straight to the
				// HasElementName check.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXIII.
	/// </summary>
	internal class ExchangeTaskReader : ElementReader<ResponseKindXIII> {
		private ResponseBodyReader bodyReader;

		/// <summary>
		/// Fetches the body reader before GetOrCreate registers the instance, so a reader is
		/// complete by the time any other GetOrCreate call can find it.
		/// </summary>
		public ExchangeTaskReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeTaskReader GetOrCreate(string elementName) {
			ExchangeTaskReader reader = ElementObjectRegistry.FindElement<ExchangeTaskReader>(elementName);
			if (reader == null) {
				reader = new ExchangeTaskReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		/// <summary>
		/// Nothing is returned; the only results are the changes the body reader makes to response
		/// and the XmlReader's new position.
		/// </summary>
		public override void ReadContent(XmlReader xmlReader, ResponseKindXIII response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXIV.
	/// </summary>
	internal class ExchangeNoteReader : ElementReader<ResponseKindXIV> {
		private ResponseBodyReader bodyReader;

		public ExchangeNoteReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeNoteReader GetOrCreate(string elementName) {
			// The generic type argument matches this class, so the lookup result is typed as
			// ExchangeNoteReader without a cast.
			ExchangeNoteReader reader = ElementObjectRegistry.FindElement<ExchangeNoteReader>(elementName);
			if (reader == null) {
				reader = new ExchangeNoteReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindXIV response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			// Whatever node the reader is on when ReadContent starts, the body runs once before
			// CanReadElement is consulted. A call on a reader already past the element still runs
			// one pass.
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXV.
	/// </summary>
	internal class ExchangeSettingReader : ElementReader<ResponseKindXV> {
		private ResponseBodyReader bodyReader;

		public ExchangeSettingReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeSettingReader GetOrCreate(string elementName) {
			// When the lookup returns null, the new reader is registered before this method
			// returns, so a second call with the same name returns that same reader.
			ExchangeSettingReader reader = ElementObjectRegistry.FindElement<ExchangeSettingReader>(elementName);
			if (reader == null) {
				reader = new ExchangeSettingReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindXV response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				// The XmlReader is passed to the body reader, so the body reader can move it; the
				// HasElementName check and CanReadElement that follow then start from wherever it
				// left the reader.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXVI.
	/// </summary>
	internal class ExchangeTemplateReader : ElementReader<ResponseKindXVI> {
		private ResponseBodyReader bodyReader;

		public ExchangeTemplateReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeTemplateReader GetOrCreate(string elementName) {
			// Same find-or-register sequence as the other classes, keyed on elementName and typed
			// to ExchangeTemplateReader.
			ExchangeTemplateReader reader = ElementObjectRegistry.FindElement<ExchangeTemplateReader>(elementName);
			if (reader == null) {
				reader = new ExchangeTemplateReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindXVI response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				// Only these two node types reach the body reader, so an element made only of
				// text, with no child elements, is forwarded just once, when the reader is on its
				// start tag.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXVII.
	/// </summary>
	internal class ExchangeSignatureReader : ElementReader<ResponseKindXVII> {
		private ResponseBodyReader bodyReader;

		public ExchangeSignatureReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeSignatureReader GetOrCreate(string elementName) {
			// Returns the registered ExchangeSignatureReader for the name when there is one and
			// otherwise registers a new one; in both cases the caller gets a reader that later
			// lookups for this name will return.
			ExchangeSignatureReader reader = ElementObjectRegistry.FindElement<ExchangeSignatureReader>(elementName);
			if (reader == null) {
				reader = new ExchangeSignatureReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		/// <summary>
		/// The response passed in is handed on unchanged for every forwarded node; this method
		/// reads nothing from it and assigns nothing to it.
		/// </summary>
		public override void ReadContent(XmlReader xmlReader, ResponseKindXVII response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXVIII.
	/// </summary>
	internal class ExchangeAccountReader : ElementReader<ResponseKindXVIII> {
		private ResponseBodyReader bodyReader;

		public ExchangeAccountReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeAccountReader GetOrCreate(string elementName) {
			// A null from FindElement is the only thing that triggers construction here.
			ExchangeAccountReader reader = ElementObjectRegistry.FindElement<ExchangeAccountReader>(elementName);
			if (reader == null) {
				reader = new ExchangeAccountReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindXVIII response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				// HasElementName is checked after the node has been forwarded, so any advance it
				// causes takes effect only from the next pass on.
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXIX.
	/// </summary>
	internal class ExchangeServerReader : ElementReader<ResponseKindXIX> {
		private ResponseBodyReader bodyReader;

		/// <summary>
		/// The name passed here is stored by the base, not by this class; bodyReader is the only
		/// state this constructor sets.
		/// </summary>
		public ExchangeServerReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeServerReader GetOrCreate(string elementName) {
			ExchangeServerReader reader = ElementObjectRegistry.FindElement<ExchangeServerReader>(elementName);
			if (reader == null) {
				reader = new ExchangeServerReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		/// <summary>
		/// The order of steps is: optional advance, then repeated forward-and-maybe-advance passes
		/// until CanReadElement returns false. Reordering the forward and the HasElementName check
		/// would change which node the body reader sees.
		/// </summary>
		public override void ReadContent(XmlReader xmlReader, ResponseKindXIX response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXX.
	/// </summary>
	internal class ExchangeMailboxReader : ElementReader<ResponseKindXX> {
		private ResponseBodyReader bodyReader;

		public ExchangeMailboxReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeMailboxReader GetOrCreate(string elementName) {
			// The lookup runs on each call; only the construction and registration are skipped
			// once a reader for this name exists.
			ExchangeMailboxReader reader = ElementObjectRegistry.FindElement<ExchangeMailboxReader>(elementName);
			if (reader == null) {
				reader = new ExchangeMailboxReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindXX response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				// Element and Attribute are the only node types that reach bodyReader; all other
				// node types get no handling from this class.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXXI.
	/// </summary>
	internal class ExchangeDomainReader : ElementReader<ResponseKindXXI> {
		private ResponseBodyReader bodyReader;

		/// <summary>
		/// Runs once per instance, so the GetInstance(null) lookup happens once per registered name
		/// for this class.
		/// </summary>
		public ExchangeDomainReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeDomainReader GetOrCreate(string elementName) {
			ExchangeDomainReader reader = ElementObjectRegistry.FindElement<ExchangeDomainReader>(elementName);
			if (reader == null) {
				reader = new ExchangeDomainReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindXXI response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				// The body reader gets the XmlReader positioned on the node this test just
				// checked; the node type it sees is therefore Element or Attribute.
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXXII.
	/// </summary>
	internal class ExchangeGroupReader : ElementReader<ResponseKindXXII> {
		private ResponseBodyReader bodyReader;

		public ExchangeGroupReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeGroupReader GetOrCreate(string elementName) {
			// Lookup is by elementName through FindElement typed to ExchangeGroupReader; a new
			// reader is made and registered only when that returns null.
			ExchangeGroupReader reader = ElementObjectRegistry.FindElement<ExchangeGroupReader>(elementName);
			if (reader == null) {
				reader = new ExchangeGroupReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		/// <summary>
		/// Leaves the XmlReader wherever the final CanReadElement call put it. A caller that goes
		/// on reading starts from that position, not from the end of the element.
		/// </summary>
		public override void ReadContent(XmlReader xmlReader, ResponseKindXXII response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXXIII.
	/// </summary>
	internal class ExchangeLabelReader : ElementReader<ResponseKindXXIII> {
		private ResponseBodyReader bodyReader;

		public ExchangeLabelReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeLabelReader GetOrCreate(string elementName) {
			// Same find-or-register steps as the other GetOrCreate methods here, typed to
			// ExchangeLabelReader.
			ExchangeLabelReader reader = ElementObjectRegistry.FindElement<ExchangeLabelReader>(elementName);
			if (reader == null) {
				reader = new ExchangeLabelReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindXXIII response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					// The same ResponseKindXXIII instance receives every forwarded node, so the
					// body reader's changes from all nodes of the element land on one object.
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXXIV.
	/// </summary>
	internal class ExchangeQuotaReader : ElementReader<ResponseKindXXIV> {
		private ResponseBodyReader bodyReader;

		public ExchangeQuotaReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeQuotaReader GetOrCreate(string elementName) {
			// FindElement is typed to ExchangeQuotaReader; a null result leads to one construction
			// and one registration.
			ExchangeQuotaReader reader = ElementObjectRegistry.FindElement<ExchangeQuotaReader>(elementName);
			if (reader == null) {
				reader = new ExchangeQuotaReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader xmlReader, ResponseKindXXIV response) {
			// When ReadUntilElement returns true the reader moves once before the loop, so the
			// first node the loop examines is the one AdvanceReader reached.
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}

	/// <summary>
	/// Same pattern as ExchangeSectionReader, filling a ResponseKindXXV.
	/// </summary>
	internal class ExchangeEventReader : ElementReader<ResponseKindXXV> {
		private ResponseBodyReader bodyReader;

		public ExchangeEventReader(string elementName) : base(elementName) {
			bodyReader = ResponseBodyReader.GetInstance(null);
		}

		static public ExchangeEventReader GetOrCreate(string elementName) {
			// Once registered, the reader for a name is returned by every later GetOrCreate for
			// it, so its bodyReader is fetched only once per name.
			ExchangeEventReader reader = ElementObjectRegistry.FindElement<ExchangeEventReader>(elementName);
			if (reader == null) {
				reader = new ExchangeEventReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		/// <summary>
		/// The last of the readers with this loop; its steps, node filter and stopping rule match
		/// ExchangeSectionReader's, with ResponseKindXXV as the object handed to the body reader.
		/// </summary>
		public override void ReadContent(XmlReader xmlReader, ResponseKindXXV response) {
			if (ReadUntilElement(xmlReader)) {
				AdvanceReader(xmlReader);
			}
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute) {
					bodyReader.ReadContent(xmlReader, response);
				}
				if (HasElementName) {
					AdvanceReader(xmlReader);
				}
			} while (CanReadElement(xmlReader));
		}
	}
}
