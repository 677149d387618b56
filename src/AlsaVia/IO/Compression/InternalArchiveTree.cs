/*
 * Keeps an in-memory tree of archive entries together with a flat lookup from key path to node, so
 * a path resolves in one step and each directory can list its children. Add places each entry
 * under its parent directory. When that parent is missing, it creates virtual parent directories
 * through the owning model, and it pushes newer write times up through ancestors that do not exist
 * as real entries. Entries that share a key all stay in the tree, but the lookup holds only one
 * node per key and a separate count of the extras; a directory takes the key over a file. Remove
 * detaches a node and drops its own keys and all keys below it, and Reinsert restores those keys
 * and reattaches the node under the parent resolved from its current path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using AlsaVia.IO.Compression;

namespace AlsaVia.IO.Compression
{
	[SuppressMessage ( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
	internal class InternalArchiveTree
	{
		private InternalZipModel owner;
		/// <summary>
		/// Parentless node that wraps the model's root item; any key without a '/' is attached
		/// here.
		/// </summary>
		private InternalArchiveTree.InternalDirectoryTreeNode root;
		/// <summary>
		/// Holds one node per key path, and when several entries share a key, only the one indexed
		/// here is found by FindItem.
		/// </summary>
		private Dictionary<String, InternalArchiveTree.InternalTreeNode> nodesByKey;
		/// <summary>
		/// Counts the extra nodes beyond the indexed one for each key, and a missing key means no
		/// duplicates: three files keyed "a/b" leave a count of 2.
		/// </summary>
		private Dictionary<String, Int32> duplicateCounts;

		public InternalArchiveTree ( InternalZipModel model )
		{
			owner = model;
			nodesByKey = new Dictionary<String, InternalArchiveTree.InternalTreeNode> ();
			duplicateCounts = new Dictionary<String, Int32> ();
			root = new InternalArchiveTree.InternalDirectoryTreeNode ( null, model.RootItem );
		}

		/// <summary>
		/// Empties only the root's child list; the nodes below the root are dropped with it rather
		/// than visited one by one.
		/// </summary>
		public void Clear()
		{
			nodesByKey.Clear();
			duplicateCounts.Clear();
			root.Clear();
		}

		private void IncrementDuplicateCount ( String key )
		{
			Int32 count;
			if ( duplicateCounts.TryGetValue ( key, out count ) )
			{
				duplicateCounts [ key ] = count + 1;
				return;
			}
			duplicateCounts [ key ] = 1;
		}

		/// <summary>
		/// Returns the wrapper for the node that now holds the entry, or null when a directory
		/// entry arrives for a key already held by a directory whose item exists.
		/// </summary>
		public ZipItem Add ( InternalZipItem value )
		{
			InternalArchiveTree.InternalTreeNode node;
			// Resolving the parent first may recursively add virtual directories through the
			// owner, so the whole parent chain is in place before this node is attached.
			InternalArchiveTree.InternalDirectoryTreeNode parent = GetParentNode ( value );
			if ( value.ItemType != ArchiveItemType.Directory )
			{
				node = new InternalArchiveTree.InternalFileTreeNode ( parent, new ZipItem ( value ) );
				parent.AddChild ( node );
				// A later file with an existing key never takes over the lookup; it is only
				// counted, so lookups keep returning the first one.
				if ( nodesByKey.ContainsKey ( value.KeyPath ) )
				{
					IncrementDuplicateCount ( value.KeyPath );
				}
				else
				{
					nodesByKey [ value.KeyPath ] = node;
				}
			}
			else if ( nodesByKey.TryGetValue ( value.KeyPath, out node ) )
			{
				// A directory displaces a file from the lookup, while the file stays a child and
				// becomes a counted duplicate.
				if ( !node.Item.IsDirectory )
				{
					node = new InternalArchiveTree.InternalDirectoryTreeNode ( parent, new ZipItem ( value ) );
					IncrementDuplicateCount ( value.KeyPath );
					nodesByKey [ value.KeyPath ] = node;
					parent.AddChild ( node );
				}
				else
				{
					if ( node.Item.InternalItem.Exists ) { return null; }
					// A virtual directory is upgraded in place: the node, its children and the
					// ZipItem wrapper callers hold all survive, and only the internal item is
					// swapped.
					value.TreeNode = node;
					node.Item.ReplaceInternalItem ( value );
				}
			}
			else
			{
				node = new InternalArchiveTree.InternalDirectoryTreeNode ( parent, new ZipItem ( value ) );
				nodesByKey [ value.KeyPath ] = node;
				parent.AddChild ( node );
			}
			return node.Item;
		}

		/// <summary>
		/// A node that is still attached keeps its current parent, and otherwise the parent comes
		/// from the key path up to its last '/'.
		/// </summary>
		private InternalArchiveTree.InternalDirectoryTreeNode GetParentNode ( InternalZipItem value )
		{
			if ( value.TreeNode != null && value.TreeNode.Parent != null )
			{
				return value.TreeNode.Parent;
			}
			DateTime lastWriteTime = value.LastWriteTime;
			Int32 separatorIndex = value.KeyPath.LastIndexOf ( '/' );
			if ( separatorIndex < 0 )
			{
				// The root's write time is taken from its first child or from any newer one: with
				// the root at 10:00, a top-level entry stamped 11:00 raises it to 11:00.
				if ( root.ChildCount == 0 || root.Item.LastWriteTime < lastWriteTime )
				{
					root.Item.InternalItem.LastWriteTime = lastWriteTime;
				}
				return root;
			}
			String parentKey = value.KeyPath.Substring ( 0, separatorIndex );
			InternalArchiveTree.InternalTreeNode node;
			// When the parent key is missing or held by a file, a virtual directory stamped with
			// the child's time is added through the owner, and the node constructor sets its
			// TreeNode, which is returned.
			if ( !nodesByKey.TryGetValue ( parentKey, out node ) || node is InternalArchiveTree.InternalFileTreeNode )
			{
				// Cuts RawPath at the index found in KeyPath, so it relies on both paths having
				// the same length up to that separator.
				String parentPath = value.RawPath.Substring ( 0, separatorIndex );
				InternalZipItem directory = owner.Context.CreateVirtualDirectory ( parentPath, new ItemTimes ( lastWriteTime ) );
				owner.Add ( directory );
				return directory.TreeNode as InternalArchiveTree.InternalDirectoryTreeNode;
			}
			InternalArchiveTree.InternalDirectoryTreeNode parent = ( InternalArchiveTree.InternalDirectoryTreeNode ) node;
			// Raises the write times of non-existing ancestors until the loop meets a real entry,
			// an ancestor at least as new, or the top: adding a/b/c.txt at 12:00 under virtual a
			// (11:00) and b (10:00) sets both to 12:00.
			do
			{
				if ( node.Item.InternalItem.Exists ) { break; }
				if ( node.Item.LastWriteTime >= lastWriteTime ) { break; }
				node.Item.InternalItem.LastWriteTime = lastWriteTime;
				node = node.Parent;
			}
			while ( node != null );
			return parent;
		}

		/// <summary>
		/// When the indexed node is removed and duplicates remain, a sibling with the same key
		/// takes its place; FindOtherChild throws if none exists, so duplicates must share a
		/// parent.
		/// </summary>
		private void RemoveKey ( InternalArchiveTree.InternalTreeNode node, String key )
		{
			InternalArchiveTree.InternalTreeNode current = nodesByKey [ key ];
			Int32 count;
			if ( current == node )
			{
				if ( duplicateCounts.TryGetValue ( key, out count ) )
				{
					nodesByKey [ key ] = node.Parent.FindOtherChild ( key, node );
					if ( count == 1 )
					{
						duplicateCounts.Remove ( key );
						return;
					}
					duplicateCounts [ key ] = count - 1;
					return;
				}
				nodesByKey.Remove ( key );
				return;
			}
			// A node that is not the indexed one must be a counted duplicate, and if no count
			// exists the dictionary indexer throws.
			Int32 duplicates = duplicateCounts [ key ];
			if ( duplicates == 1 )
			{
				duplicateCounts.Remove ( key );
				return;
			}
			duplicateCounts [ key ] = duplicates - 1;
		}

		/// <summary>
		/// Keys are removed while the node is still attached, because RemoveKey reads node.Parent;
		/// the node then leaves its parent but keeps its own children, so Reinsert can restore the
		/// whole subtree.
		/// </summary>
		public void Remove ( InternalZipItem value )
		{
			InternalArchiveTree.InternalTreeNode node = value.TreeNode;
			RemoveKey ( node, value.KeyPath );
			RemoveDescendantKeys ( node );
			node.Parent = null;
		}

		/// <summary>
		/// Removes the keys and duplicate counts of descendants outright instead of decrementing
		/// them.
		/// </summary>
		private void RemoveDescendantKeys ( InternalArchiveTree.InternalTreeNode node )
		{
			InternalArchiveTree.InternalDirectoryTreeNode directory = node as InternalArchiveTree.InternalDirectoryTreeNode;
			if ( directory != null )
			{
				for ( Int32 i = 0 ; i < directory.ChildCount ; i++ )
				{
					nodesByKey.Remove ( directory [ i ].Item.InternalItem.KeyPath );
					duplicateCounts.Remove ( directory [ i ].Item.InternalItem.KeyPath );
					if ( directory [ i ].Item.IsDirectory )
					{
						RemoveDescendantKeys ( directory [ i ] );
					}
				}
			}
		}

		/// <summary>
		/// Restores the keys before reparenting; since Remove cleared Parent, GetParentNode derives
		/// a parent from the current key path and may create virtual directories.
		/// </summary>
		public void Reinsert ( InternalZipItem value )
		{
			InternalArchiveTree.InternalTreeNode node = value.TreeNode;
			AddKeys ( node );
			node.Parent = GetParentNode ( value );
		}

		/// <summary>
		/// Applies the same rule as Add, recursively: a directory takes over an existing key, while
		/// a file is only counted.
		/// </summary>
		private void AddKeys ( InternalArchiveTree.InternalTreeNode node )
		{
			String key = node.Item.InternalItem.KeyPath;
			if ( nodesByKey.ContainsKey ( key ) )
			{
				IncrementDuplicateCount ( key );
				if ( node.Item.IsDirectory )
				{
					nodesByKey [ key ] = node;
				}
			}
			else
			{
				nodesByKey [ key ] = node;
			}
			InternalArchiveTree.InternalDirectoryTreeNode directory = node as InternalArchiveTree.InternalDirectoryTreeNode;
			if ( directory != null )
			{
				for ( Int32 i = 0 ; i < directory.ChildCount ; i++ )
				{
					AddKeys ( directory [ i ] );
				}
			}
		}

		/// <summary>
		/// An empty normalized path means the root; a missing key throws ItemNotFound and a file
		/// key throws InvalidPath.
		/// </summary>
		public ZipItemCollection GetChildren ( String path )
		{
			String normalizedPath = ArchivePath.Normalize ( owner.Archive.Options, path, false );
			if ( normalizedPath.Length == 0 )
			{
				return root.ChildItems;
			}
			InternalArchiveTree.InternalTreeNode node;
			if ( !nodesByKey.TryGetValue ( ArchivePath.GetKey ( owner.Archive.Options, normalizedPath ), out node ) )
			{
				throw new ZipException ( string.Format ( ZipArchive.Culture, "Could not find a part of the archive path ('{0}').", path ), ArchiveProblemType.ItemNotFound );
			}
			InternalArchiveTree.InternalDirectoryTreeNode directory = node as InternalArchiveTree.InternalDirectoryTreeNode;
			if ( directory == null )
			{
				throw new ZipException ( string.Format ( ZipArchive.Culture, "Specified path is not a directory '{0}'.", path ), ArchiveProblemType.InvalidPath );
			}
			return directory.ChildItems;
		}

		/// <summary>
		/// Returns null instead of throwing when the key is unknown.
		/// </summary>
		public ZipItem FindItem ( String path )
		{
			path = ArchivePath.Normalize ( owner.Archive.Options, path, false );
			if ( path.Length == 0 )
			{
				return root.Item;
			}
			InternalArchiveTree.InternalTreeNode node;
			if ( !nodesByKey.TryGetValue ( ArchivePath.GetKey ( owner.Archive.Options, path ), out node ) )
			{
				return null;
			}
			return node.Item;
		}

		#region InternalTreeNode

		internal abstract class InternalTreeNode
		{
			protected ZipItem item;
			protected InternalArchiveTree.InternalDirectoryTreeNode parent;

			public ZipItem Item
			{
				get
				{
					return item;
				}
			}

			public InternalArchiveTree.InternalDirectoryTreeNode Parent
			{
				get
				{
					return parent;
				}
				// Setting null requires a current parent, while a non-null value moves the node by
				// removing it from the old parent first.
				set
				{
					if ( value == null )
					{
						parent.RemoveChild ( this );
					}
					else
					{
						if ( parent != null ) { parent.RemoveChild ( this ); }
						value.AddChild ( this );
					}
					parent = value;
				}
			}

			/// <summary>
			/// The constructor stores the parent but does not call AddChild, so callers attach the
			/// node themselves.
			/// </summary>
			public InternalTreeNode ( InternalArchiveTree.InternalDirectoryTreeNode parent, ZipItem item )
			{
				this.parent = parent;
				this.item = item;
				// This back-reference is how Remove, Reinsert and GetParentNode find a node from
				// its item.
				item.InternalItem.TreeNode = this;
			}

			public override string ToString()
			{
				return item.ToString();
			}
		}

		#endregion // InternalTreeNode

		#region InternalFileTreeNode

		internal class InternalFileTreeNode : InternalArchiveTree.InternalTreeNode
		{
			public InternalFileTreeNode ( InternalArchiveTree.InternalDirectoryTreeNode parent, ZipItem item )
				: base ( parent, item )
			{
			}
		}

		#endregion // InternalFileTreeNode

		#region InternalDirectoryTreeNode

		internal class InternalDirectoryTreeNode : InternalArchiveTree.InternalTreeNode
		{
			/// <summary>
			/// Both lists stay null until needed; childItems is built on first read and then kept
			/// in step by AddChild and RemoveChild.
			/// </summary>
			private List<InternalArchiveTree.InternalTreeNode> children;
			private ZipItemCollection childItems;

			public InternalDirectoryTreeNode ( InternalArchiveTree.InternalDirectoryTreeNode parent, ZipItem item )
				: base ( parent, item )
			{
			}

			public Int32 ChildCount
			{
				get
				{
					if ( children != null ) { return children.Count; }
					return 0;
				}
			}

			public InternalArchiveTree.InternalTreeNode this [ Int32 index ]
			{
				get
				{
					return children [ index ] ;
				}
			}

			public ZipItemCollection ChildItems
			{
				get
				{
					if ( childItems == null )
					{
						if ( children == null )
						{
							childItems = new ZipItemCollection ();
						}
						else
						{
							childItems = new ZipItemCollection ( children.Count );
							for ( Int32 i = 0 ; i < children.Count ; i++ ) { childItems.InternalAdd ( children [ i ].Item ) ; }
						}
					}
					return childItems ;
				}
			}

			public void AddChild ( InternalArchiveTree.InternalTreeNode node )
			{
				// The cached collection is updated only if it has already been built, since
				// otherwise it is built from children on first read.
				if ( childItems != null ) { childItems.InternalAdd ( node.Item ) ; }
				if ( children == null ) { children = new List<InternalTreeNode> (); }
				children.Add ( node ) ;
			}

			public void RemoveChild ( InternalArchiveTree.InternalTreeNode node )
			{
				if ( childItems != null ) { childItems.InternalRemove ( node.Item ) ; }
				children.Remove ( node ) ;
			}

			/// <summary>
			/// Scans the children linearly for the same key and skips the given node by reference;
			/// it throws InternalError if no other match exists.
			/// </summary>
			public InternalArchiveTree.InternalTreeNode FindOtherChild ( String path, InternalArchiveTree.InternalTreeNode except )
			{
				for ( Int32 i = 0 ; i < children.Count ; i++ )
				{
					if ( children [ i ].Item.InternalItem.KeyPath == path && children [ i ] != except )
					{
						return children [ i ] ;
					}
				}
				throw new ZipException ( "Cannot perform operation. No such child node." , ArchiveProblemType.InternalError ) ;
			}

			/// <summary>
			/// Empties the lists but leaves the children's parent references unchanged.
			/// </summary>
			public void Clear()
			{
				if ( children != null ) { children.Clear(); }
				if ( childItems != null ) { childItems.InternalClear(); }
			}
		}

		#endregion // InternalDirectoryTreeNode
	}
}
