using System;
using HandContexts;

namespace HandHistoryImport
{
    /// <summary>
    /// Hands each finished hand to the chosen tracker and passes on the table-window notices; resolved
    /// by the name ExportNameFormatter gives the database/format pair.
    /// </summary>
    internal interface IHandHistoryImporter
    {
        /// <summary>
        /// While busy, failures are logged with their exception detail.
        /// </summary>
        void SetBusy(bool value);

        void Import(HandContext handHistoryData);

        void ReleaseWindows(IntPtr[] windowHandles);

        void PostText(string text, IntPtr windowHandle);

        void PostKey(string resourceKey, IntPtr windowHandle);

        void Cancel();
    }
}
