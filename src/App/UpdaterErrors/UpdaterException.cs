using System;

using AlraNor.Updater.Core;

namespace App.UpdaterErrors
{
    /// <summary>
    /// Carries the updater error that caused it; the constructor assigns it.
    /// </summary>
    internal class UpdaterException : Exception
    {
        private UpdaterError error;

        public UpdaterException(UpdaterError error) : base(error.ToString())
        {
            this.error = error;
        }

        public UpdaterError GetError()
        {
            return error;
        }
    }
}
