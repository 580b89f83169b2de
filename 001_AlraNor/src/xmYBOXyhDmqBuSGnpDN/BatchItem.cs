using ProtoBuf;

namespace xmYBOXyhDmqBuSGnpDN
{
    /// <summary>
    /// One entry of an ItemBatch.
    /// </summary>
    [ProtoContract]
    internal class BatchItem
    {
    }
}
