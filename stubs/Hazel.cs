// Stand-in for Hazel, the game's networking library: message writers and readers that really
// write and read bytes (little-endian, sizes as packed integers). No sockets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Hazel
{
    public enum SendOption : byte { None = 0, Reliable = 1 }

    public class MessageWriter
    {
        private readonly MemoryStream m_Stream = new MemoryStream();
        private readonly BinaryWriter m_Writer;

        public MessageWriter(SendOption sendOption = SendOption.None) { SendOption = sendOption; m_Writer = new BinaryWriter(m_Stream); }
        /// <summary>
        /// Get makes a new writer on every call, where Hazel takes one from its pool.
        /// </summary>
        public static MessageWriter Get(SendOption sendOption = SendOption.None) => new MessageWriter(sendOption);

        public SendOption SendOption { get; }
        public int Length => (int)m_Stream.Length;

        public void Write(byte value) => m_Writer.Write(value);
        public void Write(float value) => m_Writer.Write(value);
        public void Write(string value) { byte[] bytes = Encoding.UTF8.GetBytes(value); WritePacked(bytes.Length); m_Writer.Write(bytes); }
        public void WriteBytesAndSize(byte[] bytes) { WritePacked(bytes.Length); m_Writer.Write(bytes); }
        public void WritePacked(int value) => WritePacked((uint)value);
        public void WritePacked(uint value)
        {
            do
            {
                byte b = (byte)(value & 0x7F);
                value >>= 7;
                if (value > 0) b |= 0x80;
                m_Writer.Write(b);
            } while (value > 0);
        }
        /// <summary>
        /// includeHeader is ignored: this writer never writes the send-option header that Hazel
        /// puts in front, so both calls give only the bytes written after Get.
        /// </summary>
        public byte[] ToByteArray(bool includeHeader = false) => m_Stream.ToArray();
    }

    public class MessageReader
    {
        private readonly byte[] m_Buffer;
        public MessageReader(byte[] buffer) { m_Buffer = buffer; }
        public static MessageReader Get(byte[] buffer) => new MessageReader(buffer);

        public int Position { get; set; }
        public int Length => m_Buffer.Length;

        public byte ReadByte()
        {
            if (Position >= m_Buffer.Length) throw new EndOfStreamException();
            return m_Buffer[Position++];
        }
        public float ReadSingle() => BitConverter.ToSingle(ReadBytes(4), 0);
        public string ReadString() => Encoding.UTF8.GetString(ReadBytes(ReadPackedInt32()));
        public byte[] ReadBytesAndSize() => ReadBytes(ReadPackedInt32());
        public byte[] ReadBytes(int length)
        {
            if (Position + length > m_Buffer.Length) throw new EndOfStreamException();
            byte[] bytes = new byte[length];
            Array.Copy(m_Buffer, Position, bytes, 0, length);
            Position += length;
            return bytes;
        }
        public int ReadPackedInt32() => (int)ReadPackedUInt32();
        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }
    }
}
