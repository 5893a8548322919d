using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.BinaryIO
{
    /// <summary>
    /// Writer which writes a <see cref="Stream"/> containing bytes in little endian order.
    /// </summary>
    public class LittleEndianBinaryWriter : String32AppendBinaryWriter
    {
        /// <summary>
        /// Creates a little endian binary writer to write data to the specified stream.
        /// </summary>
        public LittleEndianBinaryWriter(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// Writes a four-byte unsigned integer value to the current stream in little endian order and advances the current
        /// position of the stream by four bytes.
        /// </summary>
        /// <param name="value">The four-byte unsigned integer value to write.</param>
        public override void Write(uint value)
        {
            // BinaryWriter.Write(uint) emits the low byte first, so the stream bytes follow
            // leValue as returned by InvertBytes.
            uint leValue = BinaryHelper.InvertBytes(value);
            base.Write(leValue);
        }

        /// <summary>
        /// Writes a two-byte unsigned integer value to the current stream in little endian order and advances the current
        /// position of the stream by two bytes.
        /// </summary>
        /// <param name="value">The two-byte unsigned integer value to write.</param>
        public override void Write(ushort value)
        {
            ushort leValue = BinaryHelper.InvertBytes(value);
            base.Write(leValue);
        }

        /// <summary>
        /// Write string in little endian order and append 0-bytes to write out 4 byte blocks.
        /// </summary>
        /// <param name="value">String to write to stream.</param>
        public override void Write(string value)
        {
            // Casting keeps only each char's low 8 bits, and no length prefix or terminator is
            // written.
            var blockArray = value.ToCharArray().Select(x => (byte)x).ToList();
            var count = blockArray.Count;

            // Pads to whole 4-byte blocks for Invert32Blocks: "ABCDE" gives 5 bytes plus 3 zeros,
            // and an empty string writes nothing.
            while (count % 4 != 0)
            {
                blockArray.Add(0);
                count++;
            }

            var arrayToWrite = blockArray.ToArray();
            arrayToWrite = BinaryHelper.Invert32Blocks(arrayToWrite);
            Write(arrayToWrite);
        }

        /// <summary>
        /// Writes a 4-byte floating-point value to the current stream in little endian order and advances the current position of the stream by four bytes.
        /// </summary>
        public override void Write(float value)
        {
            // GetBytes follows the host byte order; the reversed array is written raw rather than
            // through the base float writer.
            byte[] array = BitConverter.GetBytes(value).Reverse().ToArray();
            Write(array);
        }
    }
}
