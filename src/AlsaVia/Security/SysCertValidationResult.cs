/*
 * SysCertValidationResult is a serializable record of a certificate check: a validity flag, status
 * bits kept as a long and shown as SysCertValidationStatus, and an error code. Merge can only make
 * the result worse.
 */
using System;

namespace AlsaVia.Security
{
    [Serializable]
    public class SysCertValidationResult
    {
        private long _status;
        private bool _valid;
        private int _errorCode;

        internal SysCertValidationResult(bool valid, long status, int errorCode)
        {
            _valid = valid;
            _status = status;
            _errorCode = errorCode;
        }

        public SysCertValidationStatus Status
        {
            get { return (SysCertValidationStatus)_status; }
        }

        public bool Valid
        {
            get { return _valid; }
        }

        public int ErrorCode
        {
            get { return _errorCode; }
        }

        /// <summary>
        /// Validity is ANDed, so one failed merge keeps the result invalid for good. Status bits
        /// are ORed. The error code does not change.
        /// </summary>
        internal void Merge(bool valid, long status)
        {
            _valid = _valid && valid;
            _status |= status;
        }
    }
}
