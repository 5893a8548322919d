using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.BinaryIO
{
    /// <summary>
    /// Reader which reads a <see cref="Stream"/> containing bytes in little endian order.
    /// </summary>
    public class LittleEndianBinaryReader : BinaryReader
    {
        /// <summary>
        /// Creates a little endian binary reader to read data from the specified stream.
        /// </summary>
        public LittleEndianBinaryReader(Stream stream) : base(stream, System.Text.Encoding.GetEncoding(28591))
        {
        }

        /// <summary>
        /// Reads a four-byte unsigned integer value stored in little endian order.
        /// </summary>
        public override uint ReadUInt32()
        {
            // BinaryReader decodes little-endian, and the swap then yields the big-endian value:
            // stream bytes 01 02 03 04 give 0x01020304.
            return BinaryHelper.InvertBytes(base.ReadUInt32());
        }

        /// <summary>
        /// Reads a two-byte unsigned integer value stored in little endian order.
        /// </summary>
        public override ushort ReadUInt16()
        {
            // Same swap on two bytes: stream bytes 01 02 give 0x0102.
            return BinaryHelper.InvertBytes(base.ReadUInt16());
        }
    }
}
