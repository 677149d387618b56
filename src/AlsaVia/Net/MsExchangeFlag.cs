/*
 * Wraps a flag status value fixed at construction, and builds an extended property path with tag
 * 0x1090 and Integer type.
 */
using AlsaVia.Exchange;

namespace AlsaVia.Net {
    public class MsExchangeFlag {
        private const string FlagStatusPropertyTag = "0x1090";
        private const MapiPropertyTypeType FlagStatusPropertyType = MapiPropertyTypeType.Integer;
        private MsExchangeFlagStatus _status;

        public MsExchangeFlag(MsExchangeFlagStatus status) {
            Status = status;
        }

        public MsExchangeFlagStatus Status {
            get { return _status; }
            private set { _status = value; }
        }

        /// <summary>
        /// Returns a new path object on every call, so callers may change it without affecting
        /// others.
        /// </summary>
        internal static ExtendedPropertyPath BuildFlagDefinition() {
            return new ExtendedPropertyPath {
                PropertyTag = FlagStatusPropertyTag,
                PropertyType = MapiPropertyTypeType.Integer,
            };
        }
    }
}
