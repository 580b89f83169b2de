/*
 * Defines a protobuf-net contract for a record header carrying an integer index, an integer code
 * and a text label, serialized as fields 1, 2 and 3; each accessor only reads or writes its
 * backing field.
 */
using System;
using System.Runtime.CompilerServices;
using ProtoBuf;

namespace Records;

[ProtoContract]
internal class RecordHeader
{
    private int index;

    private int code;

    private string label;

    [ProtoMember(1)]
    public int Index
    {
        // NoInlining makes every accessor a genuine method call that the JIT does not inline into
        // callers.
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return index;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            index = value;
        }
    }

    [ProtoMember(2)]
    public int Code
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return code;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            code = value;
        }
    }

    [ProtoMember(3)]
    public string Label
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return label;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            label = value;
        }
    }
}
