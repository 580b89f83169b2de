/*
 * Defines a protobuf-net contract that pairs an array of items with a completion flag; each
 * property only reads or writes its backing field.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;
using BatchItems;

namespace Batches;

[ProtoContract]
internal class ItemBatch
{
    private BatchItem[] items;

    private bool isComplete;

    /// <summary>
    /// Tags 1 and 2 identify these values on the wire, so changing them breaks reading of data
    /// serialized earlier.
    /// </summary>
    [ProtoMember(1)]
    public BatchItem[] Items
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return items;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            items = value;
        }
    }

    [ProtoMember(2)]
    public bool IsComplete
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return isComplete;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            isComplete = value;
        }
    }
}
