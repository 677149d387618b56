/*
 * Attribute whose constructor discards its string argument; it carries no usage restriction.
 */
using AlsaVia.Info.Telnet;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace AlsaVia.Info.Telnet
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
