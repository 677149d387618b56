/*
 * Holds server-wide options: allowed authentication methods, a limit on authentication attempts, a
 * banner, keep-alive and large-buffer flags, and per-session limits on transferred bytes and
 * duration. The constructor is internal, so only code inside the assembly can create instances,
 * such as derived settings classes. The two session limits check values in their setters and
 * accept either 0, -1 or a value at or above a floor; the other properties store any value.
 */
namespace AlsaVia.Net.Servers.Core
{
    using System;

    public class ServerSettings
    {
        private long maxSessionTransferredBytes;
        private int maxSessionDuration;
        private AuthenticationMethods allowedAuthenticationMethods;
        private int maxAuthenticationAttempts;
        private String banner;
        private Boolean keepSessionsAlive;
        private Boolean useLargeBuffers;

        /// <summary>
        /// Sets the defaults: password authentication, 8 attempts, no banner and keep-alive off.
        /// The session limits are written to their fields directly rather than through the
        /// validating setters. useLargeBuffers is not set, so it keeps the default false.
        /// </summary>
        internal ServerSettings()
        {
            AllowedAuthenticationMethods = AuthenticationMethods.Password;
            MaxAuthenticationAttempts = 8;
            Banner = null;
            KeepSessionsAlive = false;
            // 1073741824 = 1024 × 1024 × 1024 bytes, which is 1 GiB.
            maxSessionTransferredBytes = 1073741824L;
            // 86400 seconds = 24 × 60 × 60, which is one day.
            maxSessionDuration = 86400;
        }

        public AuthenticationMethods AllowedAuthenticationMethods
        {
            get { return allowedAuthenticationMethods; }
            set { allowedAuthenticationMethods = value; }
        }

        public int MaxAuthenticationAttempts
        {
            get { return maxAuthenticationAttempts; }
            set { maxAuthenticationAttempts = value; }
        }

        public String Banner
        {
            get { return banner; }
            set { banner = value; }
        }

        public Boolean KeepSessionsAlive
        {
            get { return keepSessionsAlive; }
            set { keepSessionsAlive = value; }
        }

        public Int64 MaxSessionTransferredBytes
        {
            get
            {
                return maxSessionTransferredBytes;
            }
            // For example, 10000000 throws, 16777216 is stored, and -2 throws because it is below
            // the floor and is neither 0 nor -1.
            set
            {
                // Values under 16 MiB (16777216 bytes) are rejected unless the value is 0 or -1.
                if ((value < 16777216) && (value != 0) && (value != -1))
                {
                    throw ArgumentErrors.ArgumentOutOfRange("value", value, "Invalid value.");
                }

                maxSessionTransferredBytes = value;
            }
        }

        public Int32 MaxSessionDuration
        {
            get
            {
                return maxSessionDuration;
            }
            // For example, 299 throws, 300 is stored, and -5 throws because only -1 is accepted
            // among negative values.
            set
            {
                // Values under 300 seconds are rejected unless the new value is 0 or -1.
                if ((value < 300) && (value != 0) && (value != -1))
                {
                    throw ArgumentErrors.ArgumentOutOfRange("value", value, "Invalid value.");
                }

                maxSessionDuration = value;
            }
        }

        public Boolean UseLargeBuffers
        {
            get { return useLargeBuffers; }
            set { useLargeBuffers = value; }
        }
    }
}
