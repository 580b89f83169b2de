using System;

using AlraNor.Updater.Core;

namespace App.UpdaterErrors
{
    /// <summary>
    /// Exposes an error value, but nothing shown ever assigns it.
    /// </summary>
    internal class UpdaterException : Exception
    {
        private UpdaterError error;

        public UpdaterError GetError()
        {
            return error;
        }
    }
}
