/*
 * Lists ten value kinds: eight scalar types, StringArray and ByteArray.
 */
namespace AlsaVia.Exchange;

using System;

internal enum UserConfigurationDictionaryObjectTypesType
{
	DateTime,
	Boolean,
	Byte,
	String,
	Integer32,
	UnsignedInteger32,
	Integer64,
	UnsignedInteger64,
	StringArray,
	ByteArray
}
