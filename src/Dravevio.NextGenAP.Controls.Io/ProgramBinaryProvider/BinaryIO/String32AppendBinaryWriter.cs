/*
 * Writes strings as their characters, padded with NUL characters to a multiple of four and encoded
 * through code page 28591 set in the constructor.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.BinaryIO
{
    public class String32AppendBinaryWriter : BinaryWriter
    {
        public String32AppendBinaryWriter(Stream stream) : base(stream, Encoding.GetEncoding(28591))
        {
        }

        public override void Write(string value)
        {
            // A null string is treated as empty and writes nothing.
            var s = value ?? string.Empty;
            var blockArray = s.ToCharArray().ToList();

            // For example, "abcde" has five characters and gains three NULs to reach eight; no
            // length prefix is written.
            while (blockArray.Count % 4 != 0)
            {
                blockArray.Add('\0');
            }

            this.Write(blockArray.ToArray());
        }
    }
}
