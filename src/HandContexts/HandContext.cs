using System;
using HandHistories.Objects.Hand;

namespace HandContexts
{
    /// <summary>
    /// A finished hand on its way to the importer, with the client window it was played in.
    /// </summary>
    internal class HandContext
    {
        private int handId;
        private HandHistory handHistory;
        private IntPtr windowHandle;

        public HandHistory GetHandHistory() => handHistory;

        public void SetHandHistory(HandHistory value) => handHistory = value;

        public void SetHandId(int value) => handId = value;

        /// <summary>
        /// The window to show the hand's overlay on, or IntPtr.Zero for none.
        /// </summary>
        public IntPtr GetWindowHandle() => windowHandle;

        public void SetWindowHandle(IntPtr value) => windowHandle = value;
    }
}
