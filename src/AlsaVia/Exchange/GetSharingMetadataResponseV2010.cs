/*
 * Maps XML elements describing folder permissions, managed-folder settings, sharing info and
 * search folders onto model objects, with one reader class per element kind. Each reader runs the
 * same loop: call ReadUntilElement and advance once more if it returns true, switch on the local
 * name of each element or attribute node, store what it finds, then advance while CanReadElement
 * allows. Leaf values are parsed from the node's text child, and most typed fields also get a
 * matching Is...Set flag. Nested objects go to another reader, fetched from ElementObjectRegistry
 * by name, over reader.ReadSubtree(). Names a reader does not handle go to a shared reader's
 * method on the same XmlReader, so SearchFolder data passes through FolderPermissionReader and
 * then FolderBaseReader2.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Fills the fields shared by every permission entry. It has no ReadContent override, so the
	/// two permission readers drive it through ReadEntry from their default branches.
	/// </summary>
	internal class PermissionEntryReader : XmlElementObject
	{
		/// <summary>
		/// Holds the UserId reader fetched for the most recent UserId element; it is fetched again
		/// on every match rather than once at construction.
		/// </summary>
		DelegateUserIdReader userIdReader;

		public PermissionEntryReader( string paramName )
			: base( paramName )
		{
		}

		/// <summary>
		/// Returns the registry's instance for this name, creating and registering one on the first
		/// request. Later calls with the same name share that object and its fields, and the
		/// permission readers pass null, so they all share one null-named instance.
		/// </summary>
		public static PermissionEntryReader GetOrCreate( string paramName )
		{
			PermissionEntryReader parser = ElementObjectRegistry.FindElement<PermissionEntryReader>( paramName );
			if ( parser == null )
			{
				parser = new PermissionEntryReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		/// <summary>
		/// Fills parsedObject from the node the reader is on and the siblings after it. Other
		/// readers also call it partway through their own loop, with reader already positioned on a
		/// child they did not recognise.
		/// </summary>
		public void ReadEntry( XmlReader reader, PermissionEntry parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				// Attribute nodes are accepted as well, so a field can come from an attribute with
				// a matching local name as well as from a child element.
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "UserId":
							userIdReader = DelegateUserIdReader.Create( "UserId" );
							// UserId is a nested object. ReadSubtree gives the UserId reader a
							// view limited to this element and its descendants, so that reader
							// cannot run past the end of UserId.
							parsedObject.UserId = userIdReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "UserId" );
							break;
						case "CanCreateItems":
							// An empty element such as <CanCreateItems/> has no text child, so the
							// field keeps its prior value and IsCanCreateItemsSet is not set; the
							// flag separates an absent value from an explicit false.
							if ( !reader.IsEmptyElement )
							{
								// Read steps onto the text child, whose Value is parsed.
								// Convert.ToBoolean accepts true or false in any letter case and
								// throws FormatException for other text, such as 1.
								reader.Read();
								parsedObject.CanCreateItems = Convert.ToBoolean( reader.Value );
								parsedObject.IsCanCreateItemsSet = true ;
							}
							break;
						case "CanCreateSubFolders":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.CanCreateSubFolders = Convert.ToBoolean( reader.Value );
								parsedObject.IsCanCreateSubFoldersSet = true ;
							}
							break;
						case "IsFolderOwner":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.IsFolderOwner = Convert.ToBoolean( reader.Value );
								parsedObject.IsFolderOwnerSet = true ;
							}
							break;
						case "IsFolderVisible":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.IsFolderVisible = Convert.ToBoolean( reader.Value );
								parsedObject.IsFolderVisibleSet = true ;
							}
							break;
						case "IsFolderContact":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.IsFolderContact = Convert.ToBoolean( reader.Value );
								parsedObject.IsFolderContactSet = true ;
							}
							break;
						case "EditItems":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								// EditItems and DeleteItems go through PermissionActionTypeParser
								// instead of Convert.ToBoolean, with the same empty-element guard
								// and Is...Set flag.
								parsedObject.EditItems = PermissionActionTypeParser.ParsePermissionActionType( reader.Value );
								parsedObject.IsEditItemsSet = true ;
							}
							break;
						case "DeleteItems":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.DeleteItems = PermissionActionTypeParser.ParsePermissionActionType( reader.Value );
								parsedObject.IsDeleteItemsSet = true ;
							}
							break;
					}
				}
				// Advances here only when this instance reports HasElementName; the do-while then
				// repeats for as long as CanReadElement allows.
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}

	/// <summary>
	/// Reads a calendar permission entry. It handles the two calendar-specific fields itself and
	/// passes everything else to the shared PermissionEntryReader. The ReadEntry call compiles only
	/// because CalendarPermissionEntry is assignable to PermissionEntry.
	/// </summary>
	internal class CalendarPermissionReader : ElementReader<CalendarPermissionEntry>
	{
		PermissionEntryReader permissionEntryReader;

		public CalendarPermissionReader( string paramName )
			: base( paramName )
		{
			// Taken from the registry under a null name at construction, so calendar and plain
			// permission readers all use the same PermissionEntryReader instance.
			permissionEntryReader = PermissionEntryReader.GetOrCreate( null );
		}

		public static CalendarPermissionReader GetOrCreate( string paramName )
		{
			CalendarPermissionReader parser = ElementObjectRegistry.FindElement<CalendarPermissionReader>( paramName );
			if ( parser == null )
			{
				parser = new CalendarPermissionReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, CalendarPermissionEntry parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "ReadItems":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								// ReadItems uses the calendar read-access parser here, unlike
								// PermissionReader, though both store into ReadAccess and set
								// IsReadAccessSet.
								parsedObject.ReadAccess = CalendarPermissionReadAccessTypeParser.ParseCalendarPermissionReadAccessType( reader.Value );
								parsedObject.IsReadAccessSet = true ;
							}
							break;
						case "CalendarPermissionLevel":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								// The level has no companion Is...Set flag in this reader; only
								// the parsed value is stored.
								parsedObject.Level = CalendarPermissionLevelTypeParser.ParseCalendarPermissionLevelType( reader.Value );
							}
							break;
						default:
							// Any other name goes to ReadEntry with the reader still on that node.
							// ReadEntry runs its own loop over the same XmlReader, so it can
							// consume following siblings as well before control returns here.
							permissionEntryReader.ReadEntry( reader, parsedObject );
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}

	/// <summary>
	/// Same shape as CalendarPermissionReader, but for plain PermissionEntry objects, using the
	/// non-calendar read-access and permission-level parsers.
	/// </summary>
	internal class PermissionReader : ElementReader<PermissionEntry>
	{
		PermissionEntryReader permissionEntryReader;

		public PermissionReader( string paramName )
			: base( paramName )
		{
			permissionEntryReader = PermissionEntryReader.GetOrCreate( null );
		}

		public static PermissionReader GetOrCreate( string paramName )
		{
			PermissionReader parser = ElementObjectRegistry.FindElement<PermissionReader>( paramName );
			if ( parser == null )
			{
				parser = new PermissionReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, PermissionEntry parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "ReadItems":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.ReadAccess = PermissionReadAccessTypeParser.ParsePermissionReadAccessType( reader.Value );
								parsedObject.IsReadAccessSet = true ;
							}
							break;
						case "PermissionLevel":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								// As in the calendar reader, the level is stored without a
								// presence flag.
								parsedObject.Level = PermissionLevelTypeParser.ParsePermissionLevelType( reader.Value );
							}
							break;
						default:
							permissionEntryReader.ReadEntry( reader, parsedObject );
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}

	/// <summary>
	/// Reads managed-folder settings. It has no shared reader to fall back on, so names outside the
	/// switch store nothing and the loop just moves on.
	/// </summary>
	internal class ManagedFolderInfoReader : ElementReader<ManagedFolderInfo>
	{
		public ManagedFolderInfoReader( string paramName )
			: base( paramName )
		{
		}

		public static ManagedFolderInfoReader GetOrCreate( string paramName )
		{
			ManagedFolderInfoReader parser = ElementObjectRegistry.FindElement<ManagedFolderInfoReader>( paramName );
			if ( parser == null )
			{
				parser = new ManagedFolderInfoReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, ManagedFolderInfo parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "CanDelete":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.CanDelete = Convert.ToBoolean( reader.Value );
								parsedObject.IsCanDeleteSet = true ;
							}
							break;
						case "CanRenameOrMove":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.CanRenameOrMove = Convert.ToBoolean( reader.Value );
								parsedObject.IsCanRenameOrMoveSet = true ;
							}
							break;
						case "MustDisplayComment":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.MustDisplayComment = Convert.ToBoolean( reader.Value );
								parsedObject.IsMustDisplayCommentSet = true ;
							}
							break;
						case "HasQuota":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.HasQuota = Convert.ToBoolean( reader.Value );
								parsedObject.IsHasQuotaSet = true ;
							}
							break;
						case "IsManagedFoldersRoot":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.IsManagedFoldersRoot = Convert.ToBoolean( reader.Value );
								parsedObject.IsManagedFoldersRootSet = true ;
							}
							break;
						case "ManagedFolderId":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								// String fields take the raw text and set no flag; an empty
								// element leaves them untouched.
								parsedObject.ManagedFolderId = reader.Value;
							}
							break;
						case "Comment":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.Comment = reader.Value;
							}
							break;
						case "StorageQuota":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								// Convert.ToInt32 throws FormatException for non-numeric text and
								// OverflowException outside the int range, for example 2147483648,
								// which ends the read with an exception.
								parsedObject.StorageQuota = Convert.ToInt32( reader.Value );
								parsedObject.IsStorageQuotaSet = true ;
							}
							break;
						case "FolderSize":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.FolderSize = Convert.ToInt32( reader.Value );
								parsedObject.IsFolderSizeSet = true ;
							}
							break;
						case "HomePage":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								parsedObject.HomePage = reader.Value;
							}
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}

	/// <summary>
	/// Reads a shared folder: the permission set and effective rights here, and every remaining
	/// folder field through FolderBaseReader2 on the same reader.
	/// </summary>
	internal class SharingInfoReader : ElementReader<PermissionFolder>
	{
		FolderBaseReader2 folderBaseReader;
		/// <summary>
		/// Set from the registry each time a PermissionSet element appears; it only keeps the most
		/// recent lookup.
		/// </summary>
		PermissionSetReader2 permissionSetReader;

		public SharingInfoReader( string paramName )
			: base( paramName )
		{
			folderBaseReader = FolderBaseReader2.GetOrCreate( null );
		}

		public static SharingInfoReader GetOrCreate( string paramName )
		{
			SharingInfoReader parser = ElementObjectRegistry.FindElement<SharingInfoReader>( paramName );
			if ( parser == null )
			{
				parser = new SharingInfoReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, PermissionFolder parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "PermissionSet":
							permissionSetReader = PermissionSetReader2.GetOrCreate( "PermissionSet" );
							// The whole permission set becomes one object stored in Levels; a
							// second PermissionSet element would replace the first.
							parsedObject.Levels = permissionSetReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "PermissionSet" );
							break;
						case "SharingEffectiveRights":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								// SharingEffectiveRights uses the plain read-access parser and
								// shares ReadAccess and IsReadAccessSet with that meaning.
								parsedObject.ReadAccess = PermissionReadAccessTypeParser.ParsePermissionReadAccessType( reader.Value );
								parsedObject.IsReadAccessSet = true ;
							}
							break;
						default:
							// Any other name goes to FolderBaseReader2.ReadFolder with the reader
							// left on that node, so the shared folder reader fills the common
							// folder fields.
							folderBaseReader.ReadFolder( reader, parsedObject );
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}

	/// <summary>
	/// Reads a calendar permission set into two arrays: the parsed CalendarPermission entries, and
	/// the text of the UnknownEntry children.
	/// </summary>
	internal class CalendarPermissionSetReader : ElementReader<CalendarPermissionSet>
	{
		CalendarPermissionReader calendarPermissionReader;

		public CalendarPermissionSetReader( string paramName )
			: base( paramName )
		{
		}

		public static CalendarPermissionSetReader GetOrCreate( string paramName )
		{
			CalendarPermissionSetReader parser = ElementObjectRegistry.FindElement<CalendarPermissionSetReader>( paramName );
			if ( parser == null )
			{
				parser = new CalendarPermissionSetReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, CalendarPermissionSet parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "CalendarPermissions":
							{
								// The subtree reader bounds the inner loop to the
								// CalendarPermissions container, so HasMoreContent stops at its
								// end instead of running on into sibling elements.
								XmlReader subReader = reader.ReadSubtree();

								List<CalendarPermissionEntry> listCalendarPermission = new List<CalendarPermissionEntry>();
								while ( HasMoreContent( subReader ) == true )
								{
									if ( reader.NodeType == XmlNodeType.Element )
									{
										switch ( subReader.LocalName )
										{
											case "CalendarPermission":
												// Each CalendarPermission child gets its own subtree
												// and a new entry from CreateAndRead, and entries
												// keep document order in the list.
												calendarPermissionReader = CalendarPermissionReader.GetOrCreate( "CalendarPermission" );
												listCalendarPermission.Add( calendarPermissionReader.CreateAndRead( subReader.ReadSubtree() ) );
												SkipAttributesOfElement( reader, "CalendarPermission" );
												break;
										}
									}
									AdvanceReader( subReader );
								}

								// ToArray always returns an array, so an empty container gives a
								// zero-length Permissions array; a missing container leaves the
								// property untouched.
								parsedObject.Permissions = listCalendarPermission.ToArray();
							}
							break;
						case "UnknownEntries":
							{
								XmlReader subReader = reader.ReadSubtree();

								List<string> listStrAttribute = new List<string>();
								while ( HasMoreContent( subReader ) == true )
								{
									if ( reader.NodeType == XmlNodeType.Element )
									{
										switch ( subReader.LocalName )
										{
											case "UnknownEntry":
												// Read steps from the UnknownEntry start tag onto
												// its text, whose Value is collected as a plain
												// string.
												subReader.Read();
												string strAttribute = subReader.Value;
												listStrAttribute.Add( strAttribute );
												break;
										}
									}
									AdvanceReader( subReader );
								}

								parsedObject.Names = listStrAttribute.ToArray();
							}
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}

	/// <summary>
	/// PermissionSet counterpart of CalendarPermissionSetReader: Permission children become
	/// PermissionEntry objects through PermissionReader, and UnknownEntry text becomes Names.
	/// </summary>
	internal class PermissionSetReader2 : ElementReader<PermissionSet>
	{
		PermissionReader permissionReader;

		public PermissionSetReader2( string paramName )
			: base( paramName )
		{
		}

		public static PermissionSetReader2 GetOrCreate( string paramName )
		{
			PermissionSetReader2 parser = ElementObjectRegistry.FindElement<PermissionSetReader2>( paramName );
			if ( parser == null )
			{
				parser = new PermissionSetReader2( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, PermissionSet parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "Permissions":
							{
								XmlReader subReader = reader.ReadSubtree();

								List<PermissionEntry> listPermission = new List<PermissionEntry>();
								while ( HasMoreContent( subReader ) == true )
								{
									if ( reader.NodeType == XmlNodeType.Element )
									{
										switch ( subReader.LocalName )
										{
											case "Permission":
												permissionReader = PermissionReader.GetOrCreate( "Permission" );
												listPermission.Add( permissionReader.CreateAndRead( subReader.ReadSubtree() ) );
												SkipAttributesOfElement( reader, "Permission" );
												break;
										}
									}
									AdvanceReader( subReader );
								}

								// Example: two Permission children give a two-element array in
								// document order. A repeated Permissions container replaces the
								// earlier array.
								parsedObject.Permissions = listPermission.ToArray();
							}
							break;
						case "UnknownEntries":
							{
								XmlReader subReader = reader.ReadSubtree();

								List<string> listStrAttribute = new List<string>();
								while ( HasMoreContent( subReader ) == true )
								{
									if ( reader.NodeType == XmlNodeType.Element )
									{
										switch ( subReader.LocalName )
										{
											case "UnknownEntry":
												subReader.Read();
												string strAttribute = subReader.Value;
												listStrAttribute.Add( strAttribute );
												break;
										}
									}
									AdvanceReader( subReader );
								}

								parsedObject.Names = listStrAttribute.ToArray();
							}
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}

	/// <summary>
	/// Reads the permission part of a folder and sends every other name to FolderBaseReader2.
	/// FolderInfoReader and SearchFolderReader use it as their fallback, passing SearchFolder and
	/// SearchFolderQuery objects as SearchFolderBase.
	/// </summary>
	internal class FolderPermissionReader : ElementReader<SearchFolderBase>
	{
		FolderBaseReader2 folderBaseReader;
		PermissionSetReader2 permissionSetReader;

		public FolderPermissionReader( string paramName )
			: base( paramName )
		{
			folderBaseReader = FolderBaseReader2.GetOrCreate( null );
		}

		public static FolderPermissionReader GetOrCreate( string paramName )
		{
			FolderPermissionReader parser = ElementObjectRegistry.FindElement<FolderPermissionReader>( paramName );
			if ( parser == null )
			{
				parser = new FolderPermissionReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, SearchFolderBase parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "PermissionSet":
							permissionSetReader = PermissionSetReader2.GetOrCreate( "PermissionSet" );
							parsedObject.Permissions = permissionSetReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "PermissionSet" );
							break;
						case "UnreadCount":
							if ( !reader.IsEmptyElement )
							{
								reader.Read();
								// UnreadCount text is stored into Depth along with IsDepthSet; the
								// integer conversion throws on non-numeric or out-of-range text.
								parsedObject.Depth = Convert.ToInt32( reader.Value );
								parsedObject.IsDepthSet = true ;
							}
							break;
						default:
							folderBaseReader.ReadFolder( reader, parsedObject );
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}

	/// <summary>
	/// Has no cases of its own. Every element or attribute goes to the shared
	/// FolderPermissionReader's ReadContent, whose own default branch in turn reaches
	/// FolderBaseReader2.
	/// </summary>
	internal class FolderInfoReader : ElementReader<SearchFolder>
	{
		FolderPermissionReader folderPermissionReader;

		public FolderInfoReader( string paramName )
			: base( paramName )
		{
			// The null-named registry instance, shared with SearchFolderReader.
			folderPermissionReader = FolderPermissionReader.GetOrCreate( null );
		}

		public static FolderInfoReader GetOrCreate( string paramName )
		{
			FolderInfoReader parser = ElementObjectRegistry.FindElement<FolderInfoReader>( paramName );
			if ( parser == null )
			{
				parser = new FolderInfoReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, SearchFolder parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						default:
							folderPermissionReader.ReadContent( reader, parsedObject );
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}

	/// <summary>
	/// Adds SearchParameters handling on top of FolderPermissionReader and stores the parsed
	/// criteria in Query.
	/// </summary>
	internal class SearchFolderReader : ElementReader<SearchFolderQuery>
	{
		FolderPermissionReader folderPermissionReader;
		SearchParametersReader searchParametersReader;

		public SearchFolderReader( string paramName )
			: base( paramName )
		{
			folderPermissionReader = FolderPermissionReader.GetOrCreate( null );
		}

		public static SearchFolderReader GetOrCreate( string paramName )
		{
			SearchFolderReader parser = ElementObjectRegistry.FindElement<SearchFolderReader>( paramName );
			if ( parser == null )
			{
				parser = new SearchFolderReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, SearchFolderQuery parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "SearchParameters":
							searchParametersReader = SearchParametersReader.GetOrCreate( "SearchParameters" );
							parsedObject.Query = searchParametersReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "SearchParameters" );
							break;
						default:
							folderPermissionReader.ReadContent( reader, parsedObject );
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}

	/// <summary>
	/// Reads search-folder criteria: the traversal mode, the list of base folder ids and a
	/// restriction.
	/// </summary>
	internal class SearchParametersReader : ElementReader<SearchFolderCriteria>
	{
		RestrictionReader restrictionReader;
		DistinguishedFolderIdParser distinguishedFolderIdParser;
		FolderIdParser folderIdParser;

		public SearchParametersReader( string paramName )
			: base( paramName )
		{
		}

		public static SearchParametersReader GetOrCreate( string paramName )
		{
			SearchParametersReader parser = ElementObjectRegistry.FindElement<SearchParametersReader>( paramName );
			if ( parser == null )
			{
				parser = new SearchParametersReader( paramName );
				ElementObjectRegistry.RegisterElement( parser );
			}
			return parser;
		}

		public override void ReadContent( XmlReader reader, SearchFolderCriteria parsedObject )
		{
			if ( ReadUntilElement( reader ) == true )
			{
				AdvanceReader( reader );
			}

			do
			{
				if ( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
				{
					switch ( reader.LocalName )
					{
						case "Traversal":
							// Traversal is read with ReadContentAsString on the current node
							// itself, which returns an attribute's value directly, instead of by a
							// Read onto a text child.
							parsedObject.Traversal = SearchFolderTraversalTypeParser.ParseSearchFolderTraversalType( reader.ReadContentAsString() );
							parsedObject.IsTraversalSet = true ;
							break;
						case "BaseFolderIds":
							{
								XmlReader subReader = reader.ReadSubtree();

								// DistinguishedFolderId and FolderId children are both cast to
								// FolderIdentity and kept in one list in document order; a parser
								// result of any other type would throw InvalidCastException.
								List<FolderIdentity> listBaseFolderId = new List<FolderIdentity>();
								while ( HasMoreContent( subReader ) == true )
								{
									if ( reader.NodeType == XmlNodeType.Element )
									{
										switch ( subReader.LocalName )
										{
											case "DistinguishedFolderId":
												distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate( "DistinguishedFolderId" );
												listBaseFolderId.Add( ( FolderIdentity )( distinguishedFolderIdParser.CreateAndRead( subReader.ReadSubtree() ) ) );
												SkipAttributesOfElement( reader, "DistinguishedFolderId" );
												break;
											case "FolderId":
												folderIdParser = FolderIdParser.GetOrCreate( "FolderId" );
												listBaseFolderId.Add( ( FolderIdentity )( folderIdParser.CreateAndRead( subReader.ReadSubtree() ) ) );
												SkipAttributesOfElement( reader, "FolderId" );
												break;
										}
									}
									AdvanceReader( subReader );
								}

								// Example: one DistinguishedFolderId followed by one FolderId
								// gives a two-element Scopes array in that order; children with
								// other names are skipped.
								parsedObject.Scopes = listBaseFolderId.ToArray();
							}
							break;
						case "Restriction":
							restrictionReader = RestrictionReader.GetOrCreate( "Restriction" );
							// The restriction is handed to RestrictionReader as a subtree and
							// comes back as a single holder object.
							parsedObject.Restriction = restrictionReader.CreateAndRead( reader.ReadSubtree() );
							SkipAttributesOfElement( reader, "Restriction" );
							break;
					}
				}
				if ( HasElementName )
				{
					AdvanceReader( reader );
				}
			} while ( CanReadElement( reader ) );
		}
	}
}
