/*
 * SignatureValidationResult gathers signature and certificate validation flags. Each merge ORs new
 * bits in, so bits can be added but never cleared.
 */
namespace AlsaVia.Security
{
    public class SignatureValidationResult
    {
        private SignatureValidationStatus status;
        private SysCertValidationStatus certificateStatus;

        internal SignatureValidationResult()
        {
        }

        public SignatureValidationStatus Status
        {
            get
            {
                return status;
            }
        }

        public SysCertValidationStatus CertificateValidationStatus
        {
            get
            {
                return certificateStatus;
            }
        }

        /// <summary>
        /// True only when no signature status bit is set. Certificate bits count only if
        /// MergeCertificateResult has added CertificateNotValid.
        /// </summary>
        public bool Valid
        {
            get
            {
                return status == 0;
            }
        }

        internal void MergeStatus(SignatureValidationStatus additionalStatus)
        {
            status |= additionalStatus;
        }

        /// <summary>
        /// Combines two results. For example, a result with no bits merged with one holding
        /// CertificateNotValid becomes not valid.
        /// </summary>
        internal void Merge(SignatureValidationResult other)
        {
            status |= other.status;
            certificateStatus |= other.certificateStatus;
        }

        /// <summary>
        /// Keeps the certificate's status bits and also marks the signature as failed when the
        /// certificate result is not valid.
        /// </summary>
        internal void MergeCertificateResult(SysCertValidationResult certificateResult)
        {
            certificateStatus |= certificateResult.Status;
            if (!certificateResult.Valid)
            {
                status |= SignatureValidationStatus.CertificateNotValid;
            }
        }
    }
}
