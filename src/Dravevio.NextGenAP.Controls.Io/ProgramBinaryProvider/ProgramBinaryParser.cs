using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.BinaryIO;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ExtraSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection;
using System;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider
{
    /// <summary>
    /// Provide the communication interface to a file or a FileStream. The binary input can be either little- or big-endian.
    /// </summary>
    public class ProgramBinaryParser : BinaryProcessor
    {
        public ProgramBinaryParser(uint availableMemorySize)
            : base(availableMemorySize)
        {
        }

        /// <summary>
        /// Without a known memory size, 2048 is passed to the base class as the available memory
        /// size.
        /// </summary>
        public ProgramBinaryParser()
            : base(2048)
        {
            // no reference on available memorysize
        }

        /// <summary>
        /// Read a Binary VR file ( *.mod). The file will parsed to containertype objects.
        /// A program container contains all other containers.
        /// </summary>
        /// <param name="filePath">pathname</param>
        public void ReadFile(string filePath)
        {
            // A missing path fails here with FileNotFoundException, before any stream is opened.
            if (!File.Exists(filePath))
                throw new FileNotFoundException("File not found.");

            using (var fileStream = File.OpenRead(filePath))
            {
                ReadStream(fileStream);
            }
        }
        /// <summary>
        /// Read a Binary VR file ( *.mod). The file will parsed to containertype objects.
        /// A program container contains all other containers.
        /// </summary>
        public void ReadStream(Stream stream)
        {
            // Latin-1 (code page 28591) maps each byte to one char. Disposing the reader also
            // closes the stream, so a stream given to ReadStream is closed afterwards.
            using (var reader = BitConverter.IsLittleEndian ? new BinaryReader(stream, System.Text.Encoding.GetEncoding(28591)) : new LittleEndianBinaryReader(stream))
            {
                // Length requires a seekable stream. An empty stream is rejected before any
                // section is created.
                if (reader.BaseStream.Length == 0)
                    throw new FileFormatException("The File is not in an Module format");

                // Every section is recreated, so a second read never keeps data from an earlier
                // one.
                ProgramInfo = new ProgramInfo();
                ProgramSection = new ProgramSection();
                DataSection = new DataSection();
                CommentSection = new CommentSection();
                ExtraSection = new ExtraSection();

                // The reads are sequential, so this order must match the file layout: CRC block at
                // position 0, then ProgramInfo, program section and data section.
                _crcGenerator.Parse(reader);
                ProgramInfo.Parse(reader);
                // The section sizes come from ProgramInfo, so it must be parsed first and each
                // Size set before that section's Parse.
                ProgramSection.Size = ProgramInfo.ProgramSectionSize;
                ProgramSection.Parse(reader, ProgramInfo);
                DataSection.Size = ProgramInfo.DataSectionSize;
                DataSection.Parse(reader);

                // Each trailing container starts with a 4-byte header. The loop stops once 4 bytes
                // or fewer remain, and those bytes are ignored.
                while (reader.BaseStream.Length - reader.BaseStream.Position > 4)
                {
                    // Type comes before size here on every host, unlike BaseContainer.Parse.
                    ContainerType type = (ContainerType)reader.ReadUInt16();
                    ushort size = reader.ReadUInt16();
                    switch (type)
                    {
                        case ContainerType.Comments:
                            CommentSection.Parse(reader, type, size);
                            break;
                        case ContainerType.Extra:
                            ExtraSection.Parse(reader, ProgramSection, type, size);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Crc16 sum of modulpart as file pos 0x00, Crc Block not included
        /// </summary>
        /// <returns></returns>
        public uint GetCrcFromFile()
        {
            // This is the value stored in the file, not one computed from the data. It is 0 before
            // any read.
            return _crcGenerator.Crc;
        }
    }
}
