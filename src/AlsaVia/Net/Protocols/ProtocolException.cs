#region using

using System;

#endregion

namespace AlsaVia.Net.Protocols
{
    /// <summary>
    /// Представляет ошибку в данных, полученных от удаленной системы. Рекомендуется разрывать соединение с пришедшим некорректным пакетом.
    /// </summary>
    internal class ProtocolException : Exception
    {
        /// <summary>
        /// Создает новое исключение.
        /// </summary>
        /// <param name="message">
        /// Текст сообщения.
        /// </param>
        public ProtocolException(string message)
            : base(message)
        {
        }
    }
}
