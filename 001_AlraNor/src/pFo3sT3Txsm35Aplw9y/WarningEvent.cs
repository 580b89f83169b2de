using PncaoLrLedcuEjcfUBL;
using Prism.Events;

namespace pFo3sT3Txsm35Aplw9y
{
    /// <summary>
    /// Published through the event aggregator when a warning is to be shown for a table window.
    /// </summary>
    internal class WarningEvent : PubSubEvent<WarningMessage>
    {
    }
}
