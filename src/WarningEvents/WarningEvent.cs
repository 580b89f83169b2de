using WarningMessages;
using Prism.Events;

namespace WarningEvents
{
    /// <summary>
    /// Published through the event aggregator when a warning is to be shown for a table window.
    /// </summary>
    internal class WarningEvent : PubSubEvent<WarningMessage>
    {
    }
}
