namespace Commands
{
    /// <summary>
    /// A sender of text messages over a UDP channel.
    /// </summary>
    internal interface ICommandSet
    {
        /// <summary>
        /// Takes the channel settings.
        /// </summary>
        void Configure(UdpChannels.UdpChannelSettings settings);

        /// <summary>
        /// Closes the open channel, if any; the next message opens it with the current settings.
        /// </summary>
        void Close();

        /// <summary>
        /// Sends one message, opening the channel first if it is not open.
        /// </summary>
        void Send(string message);

        /// <summary>
        /// Returns the sender to its fresh state for the next run: the channel is closed and the
        /// settings are kept.
        /// </summary>
        void Reset();
    }
}
