/*
 * Declares four serializable FTP event-argument classes. Each only subclasses a shared event-args
 * base, holds no fields, and forwards an opaque data object to the base constructor. Three of them
 * also accept typed values, which FtpEventArgsHelper packs into that data object before the base
 * runs.
 */
#region Usings

using AlsaVia.Net;
using AlsaVia.IO;
using System.Runtime.CompilerServices;
using System;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace AlsaVia.Net
{
    #region Events

    /// <summary>
    /// Unlike the other three classes, this one has only the opaque-data constructor, so callers
    /// must build the data object themselves.
    /// </summary>
    [Serializable]
    public class FtpActionRequiredEventArgs : ActionRequiredEventArgs
    {
        #region Life cycle

        internal FtpActionRequiredEventArgs(object data):
            base(data) {}

        #endregion
    }

    [Serializable]
    public class FtpSearchingEventArgs : SearchingEventArgs
    {
        #region Life cycle

        internal FtpSearchingEventArgs(object data):
            base(data) {}

        internal FtpSearchingEventArgs(SearchingState state, FileItemList items):
            base(FtpEventArgsHelper.CreateSearchingData(state, items)) {}

        #endregion
    }

    [Serializable]
    public class FtpTransferProgressChangedEventArgs : TransferProgressChangedEventArgs
    {
        #region Life cycle

        internal FtpTransferProgressChangedEventArgs(object data):
            base(data) {}

        /// <summary>
        /// The byte counts go to the helper unchanged, together with the state and items. Packing
        /// them into the data object is left entirely to the helper.
        /// </summary>
        internal FtpTransferProgressChangedEventArgs(ProgressState state, FileItemList items, long bytesTransferred, int bytesSinceLastEvent):
            base(FtpEventArgsHelper.CreateProgressData(state, items, bytesTransferred, bytesSinceLastEvent)) {}

        #endregion
    }

    [Serializable]
    public class FtpDeleteProgressChangedEventArgs : DeleteProgressChangedEventArgs
    {
        #region Life cycle

        internal FtpDeleteProgressChangedEventArgs(object data):
            base(data) {}

        /// <summary>
        /// The deletion state and items become the base's data in the same way as the searching
        /// overload.
        /// </summary>
        internal FtpDeleteProgressChangedEventArgs(DeleteProgressState state, FileItemList items):
            base(FtpEventArgsHelper.CreateDeleteData(state, items)) {}

        #endregion
    }

    #endregion
}
