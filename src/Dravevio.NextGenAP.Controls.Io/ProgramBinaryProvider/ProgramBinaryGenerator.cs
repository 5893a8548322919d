/*
 * Turns a diagram or sequence host into a program binary, which is either written to a file or
 * returned as a byte array. Each public entry point gets the host's state from _stateProvider and
 * maps it onto this generator, giving the mapper the current ProgramInfo. It then calls
 * WriteToStream with a write mode that matches the host kind. WriteToStream builds the CRC data
 * and sets SizeInBytes based on the engine's major version, then writes the CRC block followed by
 * the sections in a fixed order. The mapped sections stay on the instance, so each write uses the
 * state from the most recent mapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.BinaryIO;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Core.Converters;
using Entities = Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;

#pragma warning disable CS0436

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider
{
    public partial class ProgramBinaryGenerator : BinaryProcessor
    {
        /// <summary>
        /// Set only by WriteToStream, as the length of the CRC-covered data plus the byte width of
        /// the CRC value; it keeps its default until the first write.
        /// </summary>
        public int SizeInBytes { get; private set; }

        public ProgramBinaryGenerator()
            : this(2048)
        {
        }

        /// <summary>
        /// Sequence hosts use SequenceProgramming mode, which WriteToStream also passes to
        /// ProgramSection.WriteToFile.
        /// </summary>
        public void WriteToFile(string filePath, SequenceHost sequenceHost)
        {
            var sequenceHostState = _stateProvider.GetSequenceHostState(sequenceHost);

            Mapper<Entities.SequenceHostState, ProgramBinaryGenerator> mapper =
                new Mapper<Entities.SequenceHostState, ProgramBinaryGenerator>();
            mapper.Properties.Add(nameof(ProgramInfo), ProgramInfo);

            // The generator itself is the mapping target, so mapping overwrites section state that
            // an earlier call left on this instance.
            ProgramBinaryGenerator target = this;
            mapper.Map(sequenceHostState, ref target);

            WriteToFile(filePath, BinGeneratorWriteMode.SequenceProgramming);
        }

        /// <summary>
        /// Diagram hosts are written in Default mode; apart from the mode and state type, this
        /// matches the sequence overload.
        /// </summary>
        public void WriteToFile(string filePath, DiagramHost diagramHost)
        {
            Entities.DiagramHostState diagramHostState =
                _stateProvider.GetDiagramHostState(diagramHost);

            Mapper<Entities.DiagramHostState, ProgramBinaryGenerator> mapper =
                new Mapper<Entities.DiagramHostState, ProgramBinaryGenerator>();
            mapper.Properties.Add(nameof(ProgramInfo), ProgramInfo);

            ProgramBinaryGenerator target = this;
            mapper.Map(diagramHostState, ref target);

            WriteToFile(filePath, BinGeneratorWriteMode.Default);
        }

        public byte[] WriteToBinaryArray(DiagramHost diagramHost)
        {
            // A MemoryStream is needed here because WriteToStream returns bytes only for that
            // stream type; any other stream makes it return null.
            MemoryStream stream = new MemoryStream();

            Entities.DiagramHostState diagramHostState =
                _stateProvider.GetDiagramHostState(diagramHost);

            Mapper<Entities.DiagramHostState, ProgramBinaryGenerator> mapper =
                new Mapper<Entities.DiagramHostState, ProgramBinaryGenerator>();
            mapper.Properties.Add(nameof(ProgramInfo), ProgramInfo);

            ProgramBinaryGenerator target = this;
            mapper.Map(diagramHostState, ref target);

            return WriteToStream(stream, BinGeneratorWriteMode.Default);
        }

        public byte[] WriteToBinaryArray(SequenceHost sequenceHost)
        {
            MemoryStream stream = new MemoryStream();

            Entities.SequenceHostState sequenceHostState =
                _stateProvider.GetSequenceHostState(sequenceHost);

            Mapper<Entities.SequenceHostState, ProgramBinaryGenerator> mapper =
                new Mapper<Entities.SequenceHostState, ProgramBinaryGenerator>();
            mapper.Properties.Add(nameof(ProgramInfo), ProgramInfo);

            ProgramBinaryGenerator target = this;
            mapper.Map(sequenceHostState, ref target);

            return WriteToStream(stream, BinGeneratorWriteMode.SequenceProgramming);
        }

        /// <summary>
        /// WriteToStream returns null for a FileStream, and that result is discarded here.
        /// </summary>
        private void WriteToFile(string path, BinGeneratorWriteMode writeMode)
        {
            using (FileStream stream = File.Create(path))
            {
                WriteToStream(stream, writeMode);
            }
        }

        private byte[] WriteToStream(Stream stream, BinGeneratorWriteMode writeMode)
        {
            List<ushort> crcArrayData = null;
            List<ushort> crcProgramData = null;
            List<ushort> crcDataSectionData = null;
            bool generateNewPgmFormat = false;

            // If the engine's major version is above 1, the newer format is used, with separate
            // CRC lists for the program and the data section; older engines get one combined list.
            // For example, a major part of 2 takes this branch and 1 takes the else branch.
            if (BinaryHelper.GetMajor(ProgramInfo.EngineVersion) > 1)
            {
                int programDataLength;
                int dataSectionDataLength;
                crcProgramData = GetCrcProgramData(writeMode, out programDataLength);
                crcDataSectionData = GetCrcDataSectionData(writeMode, out dataSectionDataLength);
                // The CRC value's own bytes are counted on top of the data lengths, so SizeInBytes
                // covers the data plus the CRC itself.
                SizeInBytes = programDataLength + dataSectionDataLength +
                              BitConverter.GetBytes(_crcGenerator.Crc).Count();
                generateNewPgmFormat = true;
            }
            else
            {
                int crcArrayDataLength;
                crcArrayData = GetCrcArrayData(writeMode, out crcArrayDataLength);
                SizeInBytes = crcArrayDataLength + BitConverter.GetBytes(_crcGenerator.Crc).Count();
            }

            BinaryWriter bw;
            // The writer type depends on the machine's byte order; big-endian hosts get a
            // LittleEndianBinaryWriter.
            if (BitConverter.IsLittleEndian)
            {
                bw = new String32AppendBinaryWriter(stream);
            }
            else
            {
                bw = new LittleEndianBinaryWriter(stream);
            }

            using (bw)
            {
                // The CRC block is written before every section, and the order of the writes below
                // fixes the layout of the output.
                if (generateNewPgmFormat)
                {
                    _crcGenerator.WriteToFile(bw, crcProgramData.ToArray(),
                        crcDataSectionData.ToArray());
                }
                else
                {
                    _crcGenerator.WriteToFile(bw, crcArrayData.ToArray());
                }

                ProgramInfo.WriteToFile(bw);
                ProgramSection.WriteToFile(bw, writeMode);
                DataSection.WriteToFile(bw);
                CommentSection.WriteToFile(bw);
                ExtraSection.WriteToFile(bw);

                // Bytes are copied out inside the using block, before the writer is disposed; for
                // any stream other than a MemoryStream the method returns null.
                MemoryStream mS = stream as MemoryStream;

                if (mS != null)
                {
                    return mS.ToArray();
                }

                return null;
            }
        }
    }
}
