using System;
using AlraNor.Common.Resources;

namespace AlraNor.Common.Exceptions
{
    /// <summary>
    /// An internal error whose message is not shown translated.
    /// </summary>
    internal class PCCInternalException : Exception
    {
        public PCCInternalException(NonLocalizableString message)
            : base(message.ToString())
        {
        }

        public PCCInternalException(NonLocalizableString message, Exception innerException)
            : base(message.ToString(), innerException)
        {
        }
    }
}
