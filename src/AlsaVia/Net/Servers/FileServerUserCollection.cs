/*
 * Exposes the server's shared user dictionary as a collection of FileServerUser. Every Add
 * overload funnels into AddUser, which passes null for each path left out and ShellType.Default
 * when no shell type is given. AddUser then stores the user through base.Add and returns it.
 * CreateUser converts a stored ServerUser back into a FileServerUser through FromServerUser.
 */
namespace AlsaVia.Net.Servers
{
    using AlsaVia.Net.Servers.Core;
    using System;
    using System.Collections.Generic;

    public class FileServerUserCollection : UserCollection<FileServerUser>
    {
        internal FileServerUserCollection(IDictionary<String, ServerUser> userDictionary)
            : base(userDictionary)
        {
        }

        internal override FileServerUser CreateUser(ServerUser serverUser)
        {
            return FileServerUser.FromServerUser(serverUser);
        }

        /// <summary>
        /// The String casts select the overload that takes two path strings, so this call adds a
        /// user with both paths null and the default shell type.
        /// </summary>
        public FileServerUser Add(String userName, String password)
        {
            return Add(userName, password, (String)null, (String)null);
        }

        public FileServerUser Add(String userName, String password, String physicalRootPath)
        {
            return AddUser(userName, password, physicalRootPath, null, ShellType.Default);
        }

        public FileServerUser Add(String userName, String password, ShellType shellType)
        {
            return AddUser(userName, password, null, null, shellType);
        }

        public FileServerUser Add(String userName, String password, String physicalRootPath, ShellType shellType)
        {
            return AddUser(userName, password, physicalRootPath, null, shellType);
        }

        public FileServerUser Add(String userName, String password, String physicalRootPath, String initialVirtualPath)
        {
            return AddUser(userName, password, physicalRootPath, initialVirtualPath, ShellType.Default);
        }

        /// <summary>
        /// The user object is created before it is added, and the same instance is returned to the
        /// caller.
        /// </summary>
        internal FileServerUser AddUser(String userName, String password, String physicalRootPath, String initialVirtualPath, ShellType shellType)
        {
            FileServerUser user = new FileServerUser(userName, password, physicalRootPath, initialVirtualPath, shellType);
            base.Add(user);
            return user;
        }
    }
}
