/*
 * Reads a binary block-definition image, either packed in a UFF container (optionally
 * zlib-compressed) or as raw bytes, and fills the header properties and typed lists from it.
 * ReadFile opens a file and hands it to ReadStream. ReadStream keeps a copy of the raw bytes to
 * return, tries to unpack and parse the UFF section, and on any failure rewinds and parses the
 * original stream as-is. InternalParse picks its header layout from ApEngineVersion, so that
 * property must be set before reading, and it then hands each tagged list to its own parser object
 * in stream order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities;
using UffTool.UffSections;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider
{
    public class BlockDefinitionParser
    {
        /// <summary>
        /// Two-byte tags that start each list in the stream; the numeric values must match the file
        /// format.
        /// </summary>
        public enum ListType : ushort
        {
            Outputs = 0,
            Inputs = 1,
            BooleanBlocks = 2,
            NumericBlocks = 3,
            SequenceStates = 4,
            Variables = 5,
            Comments = 6,
            Parameters = 7,
            BlockGroups = 8,
            OutputGroups = 9,
            InputGroups = 10
        }

        public enum TextType : byte
        {
            TextID32 = 0,
            TextID64 = 1,
            UTF8 = 2,
            TextID32andUTF8 = 3,
            TextID64andUTF8 = 4
        }

        public uint Version { get; internal set; }
        public uint MemSize { get; internal set; }
        public ushort BlockLimit { get; internal set; }
        public byte StateLimit { get; internal set; }
        public byte ApConfig { get; internal set; }
        public uint Reserved { get; internal set; }
        public ushort ListCount { get; internal set; }
        public Outputs Outputs { get; internal set; }
        public Inputs Inputs { get; internal set; }
        public States States { get; internal set; }
        public Blocks BooleanBlocks { get; internal set; }
        public Blocks NumericBlocks { get; internal set; }
        public Groups BlockGroups { get; internal set; }
        public Groups OutputGroups { get; internal set; }
        public Groups InputGroups { get; internal set; }
        /// <summary>
        /// Only used by InternalParse to choose between the short and the extended header, so set
        /// it before ReadStream or ReadFile.
        /// </summary>
        public uint ApEngineVersion { get; set; }
        /// <summary>
        /// Set only from bit 0 of ApConfig when the extended header is read; otherwise it keeps its
        /// last value.
        /// </summary>
        public bool SequenceProgrammingSupported { get; private set; }

        public BlockDefinitionParser()
        {
            SequenceProgrammingSupported = false;
        }

        /// <summary>
        /// Returns the file's raw, still-packed bytes; a missing path throws FileNotFoundException
        /// before anything is opened.
        /// </summary>
        public byte[] ReadFile(string filePath)
        {
            FileStream fs;

            if (File.Exists(filePath))
                fs = File.OpenRead(filePath);
            else
                throw new FileNotFoundException("file not found : ");

            try
            {
                return ReadStream(fs);
            }
            finally
            {
                fs?.Dispose();
            }
        }

        /// <summary>
        /// The stream must be seekable, because Position is reset and Length is read. The return
        /// value is the whole stream copied as-is, not the unpacked payload.
        /// </summary>
        public byte[] ReadStream(Stream stream, bool parseOnlyVersion = false)
        {
            byte[] uncompressedPayload = null;

            MemoryStream temporaryMemoryStream = new MemoryStream();

            try
            {
                // CopyTo reads from the current position to the end, so any bytes before the
                // caller's position are not in the returned array.
                stream.CopyTo(temporaryMemoryStream);

                uncompressedPayload = temporaryMemoryStream.ToArray();

                //this is needed to make sure the next int16 wont' be the wrong ones, even for non UFF files
                stream.Position = 0;
            }
            finally
            {
                temporaryMemoryStream?.Dispose();
            }

            try
            {
                // A null section from GetUnpackedUffSection makes the MemoryStream constructor
                // throw, which also sends control to the raw fallback below.
                using (var memoryStream = new MemoryStream(GetUnpackedUffSection(stream)))
                {
                    if (parseOnlyVersion)
                        ParseVersion(memoryStream);
                    else
                        InternalParse(memoryStream);
                }
            }
            catch
            {
                try
                {
                    // The UFF attempt has moved the stream position, so it is rewound before the
                    // stream is parsed again as plain block-definition data.
                    stream.Position = 0;
                    if (parseOnlyVersion)
                        ParseVersion(stream);
                    else
                        InternalParse(stream);
                }
                catch (Exception e1)
                {
                    // Only the fallback failure is wrapped; the exception from the UFF attempt is
                    // discarded. Disposing the BinaryReader in either parser also closes the
                    // caller's stream.
                    throw new Exception("Unsuccessful to parse file!", e1);
                }
            }

            return uncompressedPayload;
        }

        private byte[] GetUnpackedUffSection(Stream stream)
        {
            // The payload of the first UffEndAndNonUffData section is used; any later sections are
            // ignored.
            foreach (var section in new UffContainer().DeSerialize(stream, true))
            {
                if (section is UffEndAndNonUffData uffSectionWithCompressableArray)
                {
                    try
                    {
                        byte[] uncompressed;

                        if (uffSectionWithCompressableArray.IsCompressed)
                            uncompressed = Ionic.Zlib.ZlibStream.UncompressBuffer(uffSectionWithCompressableArray.UncompressedPayload.ToArray());
                        else
                            uncompressed = uffSectionWithCompressableArray.UncompressedPayload.ToArray();

                        return uncompressed;
                    }
                    catch (Exception e1)
                    {
                        throw new Exception("File could not be unpacked! " + e1.Message);
                    }
                }
            }

            // Reached when no UffEndAndNonUffData section is found.
            return null;
        }

        private void InternalParse(Stream source)
        {
            using (var stream = new BinaryReader(source))
            {
                // An empty stream is rejected before any read, so a zero-length input never
                // reaches the header reads.
                if (stream.BaseStream.Length == 0)
                {
                    throw new Exception("Empty File!");
                }

                // BinaryReader reads little-endian values. The header is 4 bytes Version, 4 bytes
                // MemSize, then 2 bytes ListCount: 10 bytes in all, or 18 when the 8-byte extended
                // block below is present.
                Version = stream.ReadUInt32();
                MemSize = stream.ReadUInt32();

                // Extended header: BlockLimit (2 bytes), StateLimit (1), ApConfig (1), Reserved
                // (4).
                if (BinaryHelper.GetMajor(ApEngineVersion) >= 2)
                {
                    BlockLimit = stream.ReadUInt16();
                    StateLimit = stream.ReadByte();
                    ApConfig = stream.ReadByte();
                    SequenceProgrammingSupported = BinaryHelper.GetBit(ApConfig, 0);
                    Reserved = stream.ReadUInt32();
                }

                ListCount = stream.ReadUInt16();
                // Fresh list objects on every parse, so lists from an earlier parse are replaced,
                // while header fields skipped by the version check keep their old values.
                Outputs = new Outputs();
                Inputs = new Inputs();
                States = new States();
                BooleanBlocks = new Blocks();
                NumericBlocks = new Blocks();
                BlockGroups = new Groups();
                OutputGroups = new Groups();
                InputGroups = new Groups();

                ushort count = 0;
                while (count < ListCount)
                {
                    // Each list reads its own body from the shared reader, so the tag of the next
                    // list is read only after the previous Parse has consumed its bytes.
                    var listType = (ListType)stream.ReadUInt16();

                    switch (listType)
                    {
                        case ListType.Outputs:
                            Outputs.ListType = listType;
                            Outputs.Parse(stream);
                            break;
                        case ListType.Inputs:
                            Inputs.ListType = listType;
                            Inputs.Parse(stream);
                            break;
                        case ListType.BooleanBlocks:
                            BooleanBlocks.ListType = listType;
                            BooleanBlocks.Parse(stream);
                            break;
                        case ListType.NumericBlocks:
                            NumericBlocks.ListType = listType;
                            NumericBlocks.Parse(stream);
                            break;
                        case ListType.SequenceStates:
                            States.ListType = listType;
                            States.Parse(stream);
                            break;
                        case ListType.BlockGroups:
                            BlockGroups.ListType = listType;
                            BlockGroups.Parse(stream);
                            break;

                        case ListType.OutputGroups:
                            OutputGroups.ListType = listType;
                            OutputGroups.Parse(stream);
                            break;

                        case ListType.InputGroups:
                            InputGroups.ListType = listType;
                            InputGroups.Parse(stream);
                            break;
                    }

                    // The counter advances for every tag read, whether or not it matched a case.
                    count++;
                }

                // Leftover bytes are accepted only as zero padding shorter than 4 bytes. For
                // example, 3 trailing zero bytes pass, while 4 trailing bytes or a single nonzero
                // byte throw.
                if (stream.BaseStream.Position != stream.BaseStream.Length)
                {
                    if ((stream.BaseStream.Length - stream.BaseStream.Position) >= 4)
                        throw new Exception("Wung Format !!!! ");

                    long length = stream.BaseStream.Length - stream.BaseStream.Position;
                    for (int tempLength = 0; tempLength < length; tempLength++)
                    {
                        if (stream.ReadByte() != 0)
                            throw new Exception("Wung Format !!!! ");
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the first 4 bytes into Version and leaves every other property unchanged.
        /// </summary>
        public void ParseVersion(Stream stream)
        {
            using (var binaryReader = new BinaryReader(stream))
            {
                if (binaryReader.BaseStream.Length == 0)
                {
                    throw new Exception("Empty File!");
                }

                Version = binaryReader.ReadUInt32();
            }
        }
    }
}
