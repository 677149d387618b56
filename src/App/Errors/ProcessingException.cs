#region using

using System;

#endregion

namespace App.Errors
{
    /// <summary>
    /// Represents errors that occur in Server Core.
    /// </summary>
    internal class ProcessingException : Exception
    {
        /// <summary>
        /// Protected and parameterless, so only derived types can create an instance without a
        /// message; the base then supplies its own default text.
        /// </summary>
        protected ProcessingException()
        {
        }

        /// <summary>
        /// Создание исключения
        /// </summary>
        /// <param name="message">
        /// Текст сообщения.
        /// </param>
        internal ProcessingException(string message)
            : base(message)
        {
        }
    }
}
