using System;

namespace XKsmFdNTMp2aiZBUJdO
{
    /// <summary>
    /// The serial needs an activation before it can be used.
    /// </summary>
    internal class LicenseRequiredException : Exception
    {
        public LicenseRequiredException() : base("License activation is required.")
        {
        }
    }
}
