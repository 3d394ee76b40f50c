using System;

namespace FenmeDor.Authentication
{
    /// <summary>
    /// These are shared user-defined settings.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// How long the request will be considered valid
        /// </summary>
        public static TimeSpan ValidFor
        {
            get { return TimeSpan.FromMinutes(10.0); }
        }

        /// <summary>
        /// The key to use when encrypting, or decrypting, the sent hash
        /// </summary>
        public static string Key
        {
            get { return "KEY_PLACEHOLDER_"; }
        }

        /// <summary>
        /// The passphrase to use when encrypting, or decrypting, the sent hash
        /// </summary>
        public static string PassPhrase
        {
            get { return "PASSPHRASE_PLACEHOLDER"; }
        }

        /// <summary>
        /// The name of the ticket header name
        /// </summary>
        public static string BranolinAPIKeyHeaderName
        {
            get { return "BranolinAPIKey"; }
        }
    }
}
