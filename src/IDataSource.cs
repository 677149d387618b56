/*
 * Declares a byte source that fills part of a caller's buffer and returns an Int32.
 */
using System;

internal interface IDataSource {
	Int32 Read(Byte[] buffer, Int32 offset, Int32 count);
}
