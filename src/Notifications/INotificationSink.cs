using XmlSnapshotModels;

namespace Notifications
{
    /// <summary>
    /// Receives the iPoker XML snapshot of each hand for storage.
    /// </summary>
    internal interface INotificationSink
    {
        void Receive(XmlSnapshot snapshot);
    }
}
