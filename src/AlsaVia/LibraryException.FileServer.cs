#region using

using System;

#endregion

namespace AlsaVia
{
    /// <summary>
    /// Исключения Net Library.
    /// </summary>
    internal class LibraryException : Exception
    {
        /// <summary>
        /// Конструктор класса исключения.
        /// </summary>
        /// <param name="message">
        /// Текст сообщения.
        /// </param>
        public LibraryException(string message)
            : base(message)
        {
        }
    }
}
