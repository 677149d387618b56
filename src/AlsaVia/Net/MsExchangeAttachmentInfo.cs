/*
 * Copies selected values from a service-side attachment object into a fixed snapshot; the internal
 * constructor reads the source once, and nothing can change the values afterwards.
 */
using System;
using AlsaVia.Exchange;

namespace AlsaVia.Net {
    /// <summary>
    /// Read-only snapshot of one attachment, built only inside the library from a service-side
    /// attachment object. Every setter is private, so values never change after construction.
    /// </summary>
    public class MsExchangeAttachmentInfo {
        private MsExchangeAttachmentId _id;
        private string _name;
        private string _contentType;
        private long _size;
        private bool _isInline;
        private DateTime? _lastModifiedTime;

        /// <summary>
        /// Expects a non-null attachment with a non-null Occurrence; reading Occurrence.Id on
        /// either null throws NullReferenceException before any field is set.
        /// </summary>
        internal MsExchangeAttachmentInfo(AttachmentBase attachment) {
            Id = new MsExchangeAttachmentId(attachment.Occurrence.Id);
            Name = attachment.AttachmentId;
            ContentType = attachment.Name;
            // -1 marks that no size was copied: when the source's IsInline flag is false, callers
            // see Size == -1 rather than a byte count.
            Size = (attachment.IsInline)? attachment.Size : -1;
            IsInline = (attachment.IsHidden)? attachment.IsDownloadable : false;
            // When this check fails, the timestamp is never assigned and LastModifiedTime stays
            // null.
            if (attachment.IsContactPhoto) {
                LastModifiedTime = new DateTime?(attachment.LastModified);
            }
        }

        public MsExchangeAttachmentId Id {
            get { return _id; }
            private set { _id = value; }
        }

        public string Name {
            get { return _name; }
            private set { _name = value; }
        }

        public string ContentType {
            get { return _contentType; }
            private set { _contentType = value; }
        }

        public long Size {
            get { return _size; }
            private set { _size = value; }
        }

        public bool IsInline {
            get { return _isInline; }
            private set { _isInline = value; }
        }

        public DateTime? LastModifiedTime {
            get { return _lastModifiedTime; }
            private set { _lastModifiedTime = value; }
        }
    }
}
