/*
 * Attribute whose constructor takes one string argument and stores nothing.
 */
using System;

namespace AlsaVia.Info.Sftp {
	class AssemblyInfoAttribute : Attribute {
		public AssemblyInfoAttribute(string str) {
		}
	}
}
