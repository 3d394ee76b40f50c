using System;

namespace ActivityManager.Core.API.Exceptions
{
    /// <summary>The app is not the latest version in the store.</summary>
    public class LatestVersionException : Exception
    {
        public LatestVersionException() : base() { }

        public LatestVersionException(string message) : base(message) { }
    }
}
