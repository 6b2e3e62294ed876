/*
 * Static readers that pull fixed-size values from a stream: strings are decoded as UTF-8 and
 * integers with BitConverter. Each method makes a single Read call and treats a count below the
 * requested size as failure, returning null for the string readers and throwing IOException for
 * the numeric ones.
 */
using System;
using System.Text;
using System.IO;

namespace Lanvania.Framework.Helpers
{
    public class StreamReadHelpers
    {
        public StreamReadHelpers()
        {
        }

        /// <summary>
        /// Reads exactly four bytes and decodes them as UTF-8 text.
        /// </summary>
        public static string ReadTag(Stream stream)
        {
            var data = new byte[4];
            var size = stream.Read(data, 0, data.Length);
            if(size != data.Length)
                return null;

            return Encoding.UTF8.GetString(data, 0, 4);
        }

        public static string ReadString(Stream stream, uint length)
        {
            // A length of 0 gives an empty buffer, Read returns 0, and an empty string comes back.
            var data = new byte[length];
            var size = stream.Read(data, 0, data.Length);
            if (size != data.Length)
                return null;

            return Encoding.UTF8.GetString(data, 0, data.Length);
        }

        public static ushort ReadUnsignedShortFromSingleByte(Stream stream)
        {
            var data = new byte[1];
            var size = stream.Read(data, 0, data.Length);
            if (size != data.Length)
                throw new IOException("EOF reached before expected.");
            // The byte is widened, so the result is always 0–255.
            return data[0];
        }

        public static ushort ReadUnsignedShort(Stream stream)
        {
            var data = new byte[2];
            var size = stream.Read(data, 0, data.Length);
            if (size != data.Length)
                throw new IOException("EOF reached before expected.");
            // BitConverter uses the machine's byte order, so on little-endian platforms the bytes
            // 0x34 0x12 give 0x1234.
            return BitConverter.ToUInt16(data, 0);
        }

        public static uint ReadUnsignedInt(Stream stream)
        {
            var data = new byte[4];
            var size = stream.Read(data, 0, data.Length);
            if (size != data.Length)
                throw new IOException("EOF reached before expected.");

            return BitConverter.ToUInt32(data, 0);
        }

        public static int ReadInt(Stream stream)
        {
            var data = new byte[4];
            var size = stream.Read(data, 0, data.Length);
            if (size != data.Length)
                throw new IOException("EOF reached before expected.");

            return BitConverter.ToInt32(data, 0);
        }
    }
}
