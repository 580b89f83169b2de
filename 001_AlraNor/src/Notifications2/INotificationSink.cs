using XmlSnapshotModels;

namespace Notifications2
{
    /// <summary>
    /// Receives the iPoker XML snapshot of each hand for storage.
    /// </summary>
    internal interface INotificationSink
    {
        void Receive(XmlSnapshot snapshot);
    }
}
