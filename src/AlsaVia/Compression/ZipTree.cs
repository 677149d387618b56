using System;
using System.Collections.Generic;

namespace AlsaVia.Compression {
	/// <summary>
	/// Keeps the in-memory folder tree and a path index. Keys are internal paths without a trailing
	/// '/'; when names repeat, the index holds one node and duplicateCounts holds how many more
	/// exist.
	/// </summary>
	internal class ZipTree {
		#region Fields

		private CentralDirectory centralDirectory;

		/// <summary>
		/// Root directory item (the entire archive).
		/// </summary>
		private DirectoryNode root;

		/// <summary>
		/// Collection of items available by their full paths in the archive.
		/// Item names that end in '/' don't have the '/' suffix in this collection.
		/// </summary>
		private Dictionary<String, ZipNode> itemsByPath;

		/// <summary>
		/// Collection of item names that have more then one occurance.
		/// If in the archive there are more items with the same name, then the
		/// <see cref="itemsByPath"/> collection contains only one of the items.
		/// This collection contains the number of additional items (from 1 and above) that have this name.
		/// The purpose of this collection is to allow deletion of duplicate items or items that were replaced.
		/// Item names that end in '/' don't have the '/' suffix in this collection.
		/// </summary>
		private Dictionary<String, Int32> duplicateCounts;

		#endregion


		#region Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="ZipTree"/> class.
		/// </summary>
		public ZipTree(CentralDirectory owner) {
			centralDirectory = owner;
			itemsByPath = new Dictionary<String, ZipNode>();
			duplicateCounts = new Dictionary<String, Int32>();
			root = new DirectoryNode(null, owner.ArchiveItem);
		}

		#endregion


		#region Items manipulation

		/// <summary>
		/// Clears the root directory and all name indexes.
		/// </summary>
		public void Reset() {
			itemsByPath.Clear();
			duplicateCounts.Clear();
			root.ClearChildren();
		}


		private void IncrementDuplicateCount(String internalPath) {
			Int32 num;
			if (duplicateCounts.TryGetValue(internalPath, out num)) {
				//this item/key occured again, so just increment the counter:
				duplicateCounts[internalPath] = (num + 1);
			} else {
				//it's the second time this item/key occured, so start counting the additional items at 1:
				duplicateCounts[internalPath] = 1;
			}
		}


		/// <summary>
		/// Adds a new item into the tree.
		/// </summary>
		/// <param name="entry">Header of the item to add.</param>
		/// <returns>
		/// If the item is a file, then a new <see cref="ZipItem"/> object is returned.
		/// If the item is a directory with no existing item of the same name, or with the same name as an existing file,
		/// then a new directory item is returned.
		/// If the item is a directory with the same name as an existing virtual directory, then that existing item
		/// takes over the header and is returned. If that existing directory is not virtual, the method returns <b>null</b>.
		/// </returns>
		public ZipItem Add(ArchiveEntry entry) {
			ZipNode item;
			// Resolved first: finding the parent can update the parents' times or create a missing
			// parent entry.
			DirectoryNode directory = GetParentDirectory(entry);
			if (entry.ItemType != ArchiveItemType.Directory) {
				item = new FileNode(directory, new ZipItem(entry));
				directory.AddChild(item);
				// A repeated file name only raises the count; the node already in the index stays
				// the one lookups return.
				if (itemsByPath.ContainsKey(entry.InternalPath)) {
					IncrementDuplicateCount(entry.InternalPath);
					//do NOT overwrite itemsByPath's already existing key&value pair with one that has the same key
				} else {
					itemsByPath[entry.InternalPath] = item;
				}
			} else {
				if (itemsByPath.TryGetValue(entry.InternalPath, out item)) {
					// A directory named like an indexed file takes over the index slot, so path
					// lookups find the directory and can go through it.
					if (!item.Item.IsDirectory) {
						item = new DirectoryNode(directory, new ZipItem(entry));
						IncrementDuplicateCount(entry.InternalPath);
						itemsByPath[entry.InternalPath] = item;
						directory.AddChild(item);
					} else {
						// Returns null when a real directory of this name already exists; the
						// caller handles that case.
						if (item.Item.Entry.Exists) {
							return null;
						}
						// A virtual directory, made implicitly for children, takes the real header
						// and keeps its node and children.
						entry.Node = item;
						item.Item.ReplaceEntry(entry);
					}
				} else {
					item = new DirectoryNode(directory, new ZipItem(entry));
					itemsByPath[entry.InternalPath] = item;
					directory.AddChild(item);
				}
			}
			return item.Item;
		}


		private DirectoryNode GetParentDirectory(ArchiveEntry entry) {
			// A node that already has a parent keeps it; only new nodes are placed by path.
			if ((entry.Node != null) && (entry.Node.Parent != null)) {
				return entry.Node.Parent;
			} else {
				DateTime itemLastWriteTime = entry.LastWriteTime;
				Int32 parentEndIndex = entry.InternalPath.LastIndexOf('/');
				if (parentEndIndex < 0) {
					// The root's time follows its newest child; with no children yet the first
					// child sets it.
					if ((root.ChildCount == 0) || (root.Item.LastWriteTime < itemLastWriteTime)) {
						//if the last write time of parent directory doesn't exist (no child items) or is older than this item:
						root.Item.Entry.LastWriteTime = itemLastWriteTime;
					}
					return root;
				} else {
					String parentFullPath = entry.InternalPath.Substring(0, parentEndIndex);
					ZipNode parent;
					if (itemsByPath.TryGetValue(parentFullPath, out parent) && !(parent is FileNode)) {
						DirectoryNode result = (DirectoryNode)parent;
						// Implied parents have no stored time, so the child's time is pushed
						// upward through virtual parents only while it is newer, stopping at the
						// first real directory.
						while (!parent.Item.Entry.Exists) {
							if (parent.Item.LastWriteTime >= itemLastWriteTime) {
								break;
							} else {
								parent.Item.Entry.LastWriteTime = itemLastWriteTime;
								parent = parent.Parent;

								if (parent == null) {
									break;
								}
							}
						}
						return result;
					} else {
						//Parent directory doesn't exist. This shouldn't be the case, since the parent should be set by now.
						//But as a backup solution, we'll create it.
						String parentName = entry.OriginalPath.Substring(0, parentEndIndex);
						ArchiveEntry parentHeader = centralDirectory.Context.CreateDirectoryEntry(parentName, new EntryTimestamp(itemLastWriteTime));
						centralDirectory.CreateItem(parentHeader);
						return parentHeader.Node as DirectoryNode;
					}
				}
			}
		}


		/// <summary>
		/// Removes one occurrence of a path. If the indexed node goes while duplicates remain, a
		/// sibling with the same path takes its place, found in the same parent.
		/// </summary>
		private void RemoveFromIndex(ZipNode node, String internalPath) {
			ZipNode item = itemsByPath[internalPath];
			if (item == node) {
				//the item is the same:
				Int32 counter;
				if (duplicateCounts.TryGetValue(internalPath, out counter)) {
					//there are multiple items with this name:
					itemsByPath[internalPath] = node.Parent.FindSiblingNamed(internalPath, node);
					if (counter == 1) {
						duplicateCounts.Remove(internalPath);
					} else {
						duplicateCounts[internalPath] = (counter - 1);
					}
				} else {
					itemsByPath.Remove(internalPath);
				}
			} else {
				//the item is different:
				Int32 counter = duplicateCounts[internalPath];
				if (counter == 1) {
					duplicateCounts.Remove(internalPath);
				} else {
					duplicateCounts[internalPath] = (counter - 1);
				}
			}
		}


		/// <summary>
		/// Removes an item from the tree.
		/// </summary>
		public void Remove(ArchiveEntry entry) {
			// The index is cleared before the node is detached, because RemoveFromIndex needs
			// node.Parent to find siblings.
			ZipNode item = entry.Node;
			RemoveFromIndex(item, entry.InternalPath);
			RemoveChildrenFromIndex(item);
			item.Parent = null;
		}


		private void RemoveChildrenFromIndex(ZipNode node) {
			DirectoryNode directory = node as DirectoryNode;
			if (directory != null) {
				for (Int32 index = 0; index < directory.ChildCount; index++) {
					// Descendants leave the index and their duplicate counts outright; they stay
					// attached to the removed node.
					itemsByPath.Remove(directory[index].Item.Entry.InternalPath);
					duplicateCounts.Remove(directory[index].Item.Entry.InternalPath);
					if (directory[index].Item.IsDirectory) {
						RemoveChildrenFromIndex(directory[index]);
					}
				}
			}
		}


		/// <summary>
		/// Moves an item in the tree.
		/// </summary>
		public void Reparent(ArchiveEntry entry) {
			// The path must already be the new one: indexing and parent lookup both use
			// entry.InternalPath.
			ZipNode item = entry.Node;
			AddToIndex(item);
			item.Parent = GetParentDirectory(entry);
		}


		private void AddToIndex(ZipNode node) {
			String fullPath = node.Item.Entry.InternalPath;
			if (itemsByPath.ContainsKey(fullPath)) {
				IncrementDuplicateCount(fullPath);

				//itemsByPath's key remains the same, while only the value is overwritten:
				if (node.Item.IsDirectory) {
					itemsByPath[fullPath] = node;
				}
			} else {
				itemsByPath[fullPath] = node;
			}

			DirectoryNode directory = node as DirectoryNode;
			if (directory != null) {
				for (Int32 index = 0; index < directory.ChildCount; index++) {
					AddToIndex(directory[index]);
				}
			}
		}


		/// <summary>
		/// Gets collection of child items of the specific directory item in the tree.
		/// </summary>
		public ZipItemCollection GetDirectoryItems(String path) {
			String fullPath = ZipPathHelper.NormalizePath(centralDirectory.Archive.Options, path, false);
			if (fullPath.Length == 0) {
				//the root directory:
				return root.ItemCollection;
			} else {
				// Lookups go through GetLookupKey, so keys are matched the same way they were
				// stored.
				if (!itemsByPath.TryGetValue(ZipPathHelper.GetLookupKey(centralDirectory.Archive.Options, fullPath), out ZipNode item)) {
					throw new ZipException(String.Format(Localization.Culture,
						"Could not find a part of the archive path ('{0}').", path), ArchiveProblemType.ItemNotFound);
				} else {
					DirectoryNode directory = item as DirectoryNode;
					if (directory == null) {
						throw new ZipException(String.Format(Localization.Culture,
							"Specified path is not a directory '{0}'.", path), ArchiveProblemType.InvalidPath);
					} else {
						return directory.ItemCollection;
					}
				}
			}
		}


		/// <summary>
		/// Finds a <see cref="ZipItem"/> object for the specified path.
		/// If a file is not found, <b>null</b> is returned.
		/// </summary>
		public ZipItem Find(String path) {
			path = ZipPathHelper.NormalizePath(centralDirectory.Archive.Options, path, false);
			if (path.Length == 0) {
				//the root directory:
				return root.Item;
			} else {
				if (!itemsByPath.TryGetValue(ZipPathHelper.GetLookupKey(centralDirectory.Archive.Options, path), out ZipNode item)) {
					return null;
				} else {
					return item.Item;
				}
			}
		}

		#endregion


		#region Item hierarchy element classes

		/// <summary>
		/// Represents a node (file or directory) in the ZIP archive items tree.
		/// </summary>
		internal abstract class ZipNode {
			protected ZipItem item;
			protected DirectoryNode parent;


			/// <summary>
			/// Initializes a new instance of the <see cref="ZipNode"/> class.
			/// </summary>
			public ZipNode(DirectoryNode parentNode, ZipItem zipItem) {
				parent = parentNode;
				item = zipItem;
				// Every node links itself back into its entry, which is how Remove, Reparent and
				// ReplaceEntry get from an entry to its node.
				zipItem.Entry.Node = this;
			}


			/// <summary>
			/// Gets the corresponding <see cref="ZipItem"/> object.
			/// </summary>
			public ZipItem Item {
				get { return item; }
			}


			public DirectoryNode Parent {
				get { return parent; }
				set {
					// Null means detaching; the node must have a parent then, or this throws.
					if (value == null) {
						parent.RemoveChild(this);
					} else {
						if (parent != null) {
							parent.RemoveChild(this);
						}
						value.AddChild(this);
					}
					parent = value;
				}
			}


			public override String ToString() {
				return item.ToString();
			}
		}


		/// <summary>
		/// Represents a file node in the ZIP archive items tree.
		/// </summary>
		internal class FileNode : ZipNode {
			/// <summary>
			/// Initializes a new instance of the <see cref="FileNode"/> class.
			/// </summary>
			public FileNode(DirectoryNode parentNode, ZipItem zipItem)
				: base(parentNode, zipItem) {
			}
		}


		/// <summary>
		/// Represents a directory node in the ZIP archive items tree.
		/// </summary>
		internal class DirectoryNode : ZipNode {
			private List<ZipNode> children;
			private ZipItemCollection itemCollection;


			/// <summary>
			/// Initializes a new instance of the <see cref="DirectoryNode"/> class.
			/// </summary>
			public DirectoryNode(DirectoryNode parentNode, ZipItem zipItem)
				: base(parentNode, zipItem) {
			}


			#region Array indexer

			/// <summary>
			/// Gets the number of child items in this directory item.
			/// </summary>
			public Int32 ChildCount {
				get {
					if (children != null) {
						return children.Count;
					} else {
						return 0;
					}
				}
			}


			/// <summary>
			/// Gets the child item at the specific index. Cannot specify the result value.
			/// </summary>
			public ZipNode this[Int32 index] {
				get {
					return children[index];
				}
			}

			#endregion


			/// <summary>
			/// Gets collection of child items.
			/// </summary>
			public ZipItemCollection ItemCollection {
				get {
					// Built on first request; after that AddChild and RemoveChild keep it in step
					// with children.
					if (itemCollection == null) {
						if (children == null) {
							itemCollection = new ZipItemCollection();
						} else {
							itemCollection = new ZipItemCollection(children.Count);
							for (Int32 index = 0; index < children.Count; index++) {
								itemCollection.AddInternal(children[index].Item);
							}
						}
					}
					return itemCollection;
				}
			}


			public void AddChild(ZipNode node) {
				if (itemCollection != null) {
					itemCollection.AddInternal(node.Item);
				}
				if (children == null) {
					children = new List<ZipNode>();
				}
				children.Add(node);
			}


			public void RemoveChild(ZipNode node) {
				if (itemCollection != null) {
					itemCollection.RemoveInternal(node.Item);
				}
				children.Remove(node);
			}


			/// <summary>
			/// Throws when no other child has the path, which would mean the duplicate counts and
			/// the tree disagree.
			/// </summary>
			public ZipNode FindSiblingNamed(String internalPath, ZipNode excludedNode) {
				for (Int32 index = 0; index < children.Count; index++) {
					if ((children[index].Item.Entry.InternalPath == internalPath) && (children[index] != excludedNode)) {
						return children[index];
					}
				}
				throw new ZipException("Cannot perform operation. No such child node.", ArchiveProblemType.InternalError);
			}


			public void ClearChildren() {
				if (children != null) {
					children.Clear();
				}
				if (itemCollection != null) {
					itemCollection.ClearInternal();
				}
			}
		}

		#endregion
	}
}
