// Stand-in for the old FlatBuffers C# runtime that the generated files were made for: a thin layer
// in namespace FlatBuffers over the served Google.FlatBuffers package, which encodes and decodes.
using System;
using G = Google.FlatBuffers;

namespace FlatBuffers
{
    public class ByteBuffer : G.ByteBuffer
    {
        public ByteBuffer(byte[] buffer) : base(buffer) { }
    }

    public struct Offset<T>
    {
        public int Value;
        public Offset(int value) { Value = value; }
    }

    public struct StringOffset
    {
        public int Value;
        public StringOffset(int value) { Value = value; }
    }

    public struct VectorOffset
    {
        public int Value;
        public VectorOffset(int value) { Value = value; }
    }

    public class FlatBufferBuilder : G.FlatBufferBuilder
    {
        public FlatBufferBuilder(int initialSize) : base(initialSize) { }
        public void StartObject(int fields) => StartTable(fields);
        public int EndObject() => EndTable();
        public new VectorOffset EndVector() => new VectorOffset(base.EndVector().Value);
        public new StringOffset CreateString(string s) => new StringOffset(base.CreateString(s).Value);
    }

    /// <summary>Base of the generated tables: a position in a buffer.</summary>
    public abstract class Table
    {
        protected int bb_pos;
        protected ByteBuffer bb;
        G.Table T => new G.Table(bb_pos, bb);
        protected int __offset(int vtableOffset) => T.__offset(vtableOffset);
        protected int __indirect(int offset) => T.__indirect(offset);
        protected string __string(int offset) => T.__string(offset);
        protected int __vector_len(int offset) => T.__vector_len(offset);
        protected int __vector(int offset) => T.__vector(offset);
        protected ArraySegment<byte>? __vector_as_arraysegment(int offset) => T.__vector_as_arraysegment(offset);
    }
}
