#region using

using System;

#endregion

namespace App.Io
{
    /// <summary>
    /// Исключения с кодом ошибки сокета. Имеет собственные коды ошибок и стандартные коды ошибок сокетов.
    /// </summary>
    internal class DeviceException : Exception
    {
        /// <summary>
        /// Holds the library's own status, kept apart from the socket code so callers can branch on
        /// either.
        /// </summary>
        private DeviceStatus status;
        /// <summary>
        /// Zero when the two-argument constructor is used, meaning no socket error code was
        /// supplied.
        /// </summary>
        private int nativeErrorCode;
        /// <summary>
        /// Создает новый объект класса, присваивает ему входные параметры.
        /// </summary>
        /// <param name="status">
        /// Статус для исключения.
        /// </param>
        /// <param name="message">
        /// Текст сообщения.
        /// </param>
        public DeviceException(DeviceStatus status, string message)
            : this(status, 0, message, null)
        {
        }

        /// <summary>
        /// Создает новый объект класса, присваивает ему входные параметры.
        /// </summary>
        /// <param name="status">
        /// Статус для исключения.
        /// </param>
        /// <param name="nativeErrorCode">
        /// Код ошибки сокета.
        /// </param>
        /// <param name="message">
        /// Текст сообщения.
        /// </param>
        /// <param name="innerException">
        /// Внутреннее исключение.
        /// </param>
        public DeviceException(DeviceStatus status, int nativeErrorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            // Assigned through the private setters, so both values are fixed once the constructor
            // returns.
            this.Status = status;
            this.NativeErrorCode = nativeErrorCode;
        }

        /// <summary>
        /// Статус исключения.
        /// </summary>
        public DeviceStatus Status
        {
            get
            {
                return this.status;
            }
            // Private, so the status cannot change after construction.
            private set
            {
                this.status = value;
            }
        }

        /// <summary>
        /// Код ошибки сокета.
        /// </summary>
        public int NativeErrorCode
        {
            get
            {
                return this.nativeErrorCode;
            }
            // Private, so the code stays whatever the constructor received, including zero.
            private set
            {
                this.nativeErrorCode = value;
            }
        }
    }
}
