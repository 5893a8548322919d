// Stand-in for the maker's UFF container tool (UffTool.UffSections).
// A container here is the bytes "UFF\0", then sections (ushort type, int length, data); the end section
// (type 0) holds one flag byte (bit 0: the data after the container is zlib-compressed), and all the bytes
// after it are the data that the container carries.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UffTool.UffSections
{
    public class UffSection
    {
        public ushort Type { get; set; }

        public byte[] Data { get; set; }
    }

    public class UffEndAndNonUffData : UffSection
    {
        public bool IsCompressed { get; set; }

        public List<byte> UncompressedPayload { get; } = new List<byte>();
    }

    public class UffContainer
    {
        private static readonly byte[] Magic = { (byte)'U', (byte)'F', (byte)'F', 0 };

        public IEnumerable<UffSection> DeSerialize(Stream stream, bool readNonUffData)
        {
            var reader = new BinaryReader(stream);
            if (!reader.ReadBytes(Magic.Length).SequenceEqual(Magic))
                throw new InvalidDataException("The stream is not a UFF container.");

            var sections = new List<UffSection>();
            while (true)
            {
                var type = reader.ReadUInt16();
                var data = reader.ReadBytes(reader.ReadInt32());
                if (type != 0)
                {
                    sections.Add(new UffSection { Type = type, Data = data });
                    continue;
                }

                var end = new UffEndAndNonUffData { Type = type, Data = data, IsCompressed = (data[0] & 1) != 0 };
                if (readNonUffData)
                    end.UncompressedPayload.AddRange(reader.ReadBytes((int)(stream.Length - stream.Position)));
                sections.Add(end);
                return sections;
            }
        }
    }
}
