using ProtoBuf;

namespace BatchItems
{
    /// <summary>
    /// One entry of an ItemBatch.
    /// </summary>
    [ProtoContract]
    internal class BatchItem
    {
    }
}
