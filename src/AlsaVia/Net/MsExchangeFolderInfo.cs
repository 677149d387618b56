/*
 * A read-only folder description filled once, in the internal constructor, from a
 * FolderPermissionBase record, copying its fields into the public properties. RelativePath stays
 * visible only inside the assembly.
 */
using AlsaVia.Exchange;

namespace AlsaVia.Net {
    public class MsExchangeFolderInfo {
        private MsExchangeFolderId _id;
        private MsExchangeFolderId _parentId;
        private string _relativePath;
        private string _exchangeClass;
        private string _name;
        private int _childFolderCount;
        private int _itemsTotal;

        internal MsExchangeFolderInfo(string relativePath, FolderPermissionBase folder) {
            RelativePath = relativePath;

            // Id and ParentId are built from the record's Owner and Delegate alias and domain, and
            // stay null when those parts are missing.
            if (folder.Owner != null) {
                _id = new MsExchangeFolderId(folder.Owner.Alias, folder.Owner.Domain);
            }

            if (folder.Delegate != null) {
                _parentId = new MsExchangeFolderId(folder.Delegate.Alias, folder.Delegate.Domain);
            }

            ExchangeClass = folder.Name;
            Name = folder.Id;
            // Each count falls back to 0 when its value is not marked set, so a record with
            // Maximum 7 but IsMaximumSet false gives ChildFolderCount 0.
            ChildFolderCount = folder.IsMaximumSet ? folder.Maximum : 0;
            ItemsTotal = folder.IsMinimumSet ? folder.Minimum : 0;
        }

        internal string RelativePath {
            get { return _relativePath; }
            private set { _relativePath = value; }
        }

        public MsExchangeFolderId Id {
            get { return _id; }
        }

        public MsExchangeFolderId ParentId {
            get { return _parentId; }
        }

        public string ExchangeClass {
            get { return _exchangeClass; }
            private set { _exchangeClass = value; }
        }

        public string Name {
            get { return _name; }
            private set { _name = value; }
        }

        public int ChildFolderCount {
            get { return _childFolderCount; }
            private set { _childFolderCount = value; }
        }

        public int ItemsTotal {
            get { return _itemsTotal; }
            private set { _itemsTotal = value; }
        }
    }
}
