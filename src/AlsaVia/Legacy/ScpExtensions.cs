/*
 * Exposes the Begin/End asynchronous operations of Scp as extension methods in the legacy
 * namespace. Each method hands its arguments unchanged to the Scp member with the same name and
 * signature and returns that member's result. Each operation pairs a Begin method with an End
 * method. The Begin method takes an AsyncCallback and a caller state object and returns an
 * IAsyncResult. The End method takes that IAsyncResult back to complete the operation. The
 * deprecated overloads are hidden from editors and designers but still compile, with a warning.
 */
using AlsaVia.FileSystem;
using System;
using System.ComponentModel;
using System.IO;
using AlsaVia.Net;

namespace AlsaVia.Legacy
{
    public static class ScpExtensions
    {
        /// <summary>
        /// C# picks an applicable instance method of Scp over an extension method, so each body
        /// here can call Scp with the same name and arguments and forward to it.
        /// </summary>
        public static IAsyncResult BeginConnect(this Scp instance, string serverName, AsyncCallback callback, object state)
        {
            return instance.BeginConnect(serverName, callback, state);
        }

        public static IAsyncResult BeginConnect(this Scp instance, string serverName, int serverPort, AsyncCallback callback, object state)
        {
            return instance.BeginConnect(serverName, serverPort, callback, state);
        }

        /// <summary>
        /// EditorBrowsable(Never) and Browsable(false) keep this overload out of IntelliSense and
        /// property designers. Obsolete without an error flag only makes callers compile with a
        /// warning. The SSH parameters are passed per call here instead of through settings.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings.SshParameters instead.")]
        public static IAsyncResult BeginConnect(this Scp instance, string serverName, int serverPort, SshParameters parameters, AsyncCallback callback, object state)
        {
            return instance.BeginConnect(serverName, serverPort, parameters, callback, state);
        }

        /// <summary>
        /// Pass the IAsyncResult returned by one of the BeginConnect overloads on the same
        /// instance. This is the usual pairing rule for Begin/End methods.
        /// </summary>
        public static void EndConnect(this Scp instance, IAsyncResult asyncResult)
        {
            instance.EndConnect(asyncResult);
        }

        public static IAsyncResult BeginDisconnect(this Scp instance, AsyncCallback callback, object state)
        {
            return instance.BeginDisconnect(callback, state);
        }

        public static void EndDisconnect(this Scp instance, IAsyncResult asyncResult)
        {
            instance.EndDisconnect(asyncResult);
        }

        /// <summary>
        /// The login overloads differ only in the credentials they forward: none, a user name, a
        /// password, a private key, a password with a key, or GSSAPI credentials. All of them
        /// complete through EndLogin.
        /// </summary>
        public static IAsyncResult BeginLogin(this Scp instance, AsyncCallback callback, object state)
        {
            return instance.BeginLogin(callback, state);
        }

        public static IAsyncResult BeginLogin(this Scp instance, string userName, AsyncCallback callback, object state)
        {
            return instance.BeginLogin(userName, callback, state);
        }

        public static IAsyncResult BeginLogin(this Scp instance, string userName, string password, AsyncCallback callback, object state)
        {
            return instance.BeginLogin(userName, password, callback, state);
        }

        public static IAsyncResult BeginLogin(this Scp instance, string userName, SshPrivateKey privateKey, AsyncCallback callback, object state)
        {
            return instance.BeginLogin(userName, privateKey, callback, state);
        }

        public static IAsyncResult BeginLogin(this Scp instance, string userName, string password, SshPrivateKey privateKey, AsyncCallback callback, object state)
        {
            return instance.BeginLogin(userName, password, privateKey, callback, state);
        }

        public static IAsyncResult BeginLogin(this Scp instance, SshGssApiCredentials credentials, AsyncCallback callback, object state)
        {
            return instance.BeginLogin(credentials, callback, state);
        }

        public static void EndLogin(this Scp instance, IAsyncResult asyncResult)
        {
            instance.EndLogin(asyncResult);
        }

        /// <summary>
        /// The false argument to Obsolete makes callers compile with a warning, not an error.
        /// BeginUpload below takes the same local and remote path arguments.
        /// </summary>
        [Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public static IAsyncResult BeginPutFiles(this Scp instance, string localPath, string remotePath, AsyncCallback callback, object state)
        {
            return instance.BeginPutFiles(localPath, remotePath, callback, state);
        }
        
        [Browsable(false), Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false), EditorBrowsable(EditorBrowsableState.Never)]
        public static void EndPutFiles(this Scp instance, IAsyncResult asyncResult)
        {
            instance.EndPutFiles(asyncResult);
        }

        public static IAsyncResult BeginUpload(this Scp instance, string localPath, string remotePath, AsyncCallback callback, object state)
        {
            return instance.BeginUpload(localPath, remotePath, callback, state);
        }

        public static void EndUpload(this Scp instance, IAsyncResult asyncResult)
        {
            instance.EndUpload(asyncResult);
        }

        /// <summary>
        /// Here the remote path comes first and the local path second, the same order BeginDownload
        /// uses.
        /// </summary>
        [Obsolete("GetFiles method is obsolete. Please use Download method instead.", false), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public static IAsyncResult BeginGetFiles(this Scp instance, string remotePath, string localPath, AsyncCallback callback, object state)
        {
            return instance.BeginGetFiles(remotePath, localPath, callback, state);
        }

        [Browsable(false), Obsolete("GetFiles method is obsolete. Please use Download method instead.", false), EditorBrowsable(EditorBrowsableState.Never)]
        public static void EndGetFiles(this Scp instance, IAsyncResult asyncResult)
        {
            instance.EndGetFiles(asyncResult);
        }

        public static IAsyncResult BeginDownload(this Scp instance, string remotePath, string localPath, AsyncCallback callback, object state)
        {
            return instance.BeginDownload(remotePath, localPath, callback, state);
        }

        public static void EndDownload(this Scp instance, IAsyncResult asyncResult)
        {
            instance.EndDownload(asyncResult);
        }

        public static IAsyncResult BeginCreateDirectory(this Scp instance, string remotePath, AsyncCallback callback, object state)
        {
            return instance.BeginCreateDirectory(remotePath, callback, state);
        }

        public static void EndCreateDirectory(this Scp instance, IAsyncResult asyncResult)
        {
            instance.EndCreateDirectory(asyncResult);
        }

        /// <summary>
        /// A single-file upload can start from an open Stream or from a local path. Either overload
        /// is completed with EndPutFile.
        /// </summary>
        public static IAsyncResult BeginPutFile(this Scp instance, Stream sourceStream, string remotePath, AsyncCallback callback, object state)
        {
            return instance.BeginPutFile(sourceStream, remotePath, callback, state);
        }

        public static IAsyncResult BeginPutFile(this Scp instance, string localPath, string remotePath, AsyncCallback callback, object state)
        {
            return instance.BeginPutFile(localPath, remotePath, callback, state);
        }

        /// <summary>
        /// Returns the long value produced by Scp's EndPutFile for the operation that asyncResult
        /// identifies.
        /// </summary>
        public static long EndPutFile(this Scp instance, IAsyncResult asyncResult)
        {
            return instance.EndPutFile(asyncResult);
        }

        public static IAsyncResult BeginGetFile(this Scp instance, string remotePath, string localPath, AsyncCallback callback, object state)
        {
            return instance.BeginGetFile(remotePath, localPath, callback, state);
        }

        /// <summary>
        /// Takes a destination Stream instead of a local path. Either BeginGetFile overload is
        /// completed with EndGetFile.
        /// </summary>
        public static IAsyncResult BeginGetFile(this Scp instance, string remotePath, Stream outputStream, AsyncCallback callback, object state)
        {
            return instance.BeginGetFile(remotePath, outputStream, callback, state);
        }

        public static long EndGetFile(this Scp instance, IAsyncResult asyncResult)
        {
            return instance.EndGetFile(asyncResult);
        }
    }
}
