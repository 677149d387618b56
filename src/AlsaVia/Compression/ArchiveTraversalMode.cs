/*
 * Traversal modes. Recursive is the zero default, and DeepMatch sits apart at 8.
 */
using AlsaVia;

namespace AlsaVia.Compression
{
	public enum ArchiveTraversalMode
	{
		Recursive = 0,
		NonRecursive = 1,
		DeepMatch = 8
	}
}
