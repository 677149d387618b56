/*
 * List of transfer specifications; the second constructor starts it with one given specification.
 */
using AlsaVia.FileSystem;
using System.Collections.Generic;

namespace AlsaVia {
	class FileTransferSpecificationList : List<FileTransferSpecification> {
		public FileTransferSpecificationList() {
		}

		public FileTransferSpecificationList(FileTransferSpecification specification) {
			Add(specification);
		}
	}
}
