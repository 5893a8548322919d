/*
 * Turns the in-memory program sections into arrays of 16-bit words and computes checksums over
 * them. Derived classes fill ProgramInfo, ProgramSection and DataSection (and set the state
 * provider) before any checksum method is called. GetCalculatedCrc checksums one image: program
 * info, program section, zero padding up to the memory size, then the data section.
 * GetCalculatedCrcs checksums the header part and the data section separately and packs both
 * 16-bit results into one value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BinaryWriter = System.IO.BinaryWriter;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ExtraSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Controls.Io.StateProvider;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.BinaryIO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider
{
	/// <summary>
	///     The binary processor.
	/// </summary>
	public abstract class BinaryProcessor
	{
		/// <summary>
		///     Gets or sets the program info.
		/// </summary>
		/// <value>
		///     The program info.
		/// </value>
		public ProgramInfo ProgramInfo { get; protected set; }

        /// <summary>
        /// Memory size given to the constructor; only GetCrcArrayData uses it, to size the zero
        /// padding.
        /// </summary>
        protected uint _availableDriveMemorySize;
        /// <summary>
        ///     Gets or sets the program section.
        /// </summary>
        /// <value>
        ///     The program section.
        /// </value>
        public ProgramSection ProgramSection { get; protected set; }

		/// <summary>
		///     Gets or sets the data section.
		/// </summary>
		/// <value>
		///     The data section.
		/// </value>
		public DataSection DataSection { get; protected set; }

		/// <summary>
		///     Gets or sets the comment section.
		/// </summary>
		/// <value>
		///     The comment section.
		/// </value>
		public CommentSection CommentSection { get; protected set; }

		/// <summary>
		///     Gets or sets the extra section.
		/// </summary>
		/// <value>
		///     The extra section.
		/// </value>
		public ExtraSection ExtraSection { get; protected set; }
		/// <summary>
		/// Set by derived classes; this class never reads it.
		/// </summary>
		protected DiagramStateProvider _stateProvider;
		protected CrcGenerator _crcGenerator;

		/// <summary>
		///     Name of the mapper property holding the program info.
		/// </summary>
		public const string ValueProgramIdentCmd = nameof(ProgramInfo);

		/// <summary>
		///     Name of the mapper property holding the data section address of each mapped IO element state.
		/// </summary>
		public const string ValueIoAddressesNextStart = "MappedIoElements";

		protected BinaryProcessor(uint availableMemorySize)
        {
            // The one CRC generator is shared by every checksum method of this instance.
            _crcGenerator = new CrcGenerator();
            _availableDriveMemorySize = availableMemorySize;
        }

        /// <summary>
        /// Builds the padded image as words. Writing and reading happen on one MemoryStream, so the
        /// words returned are exactly the bytes that were written.
        /// </summary>
        protected List<ushort> GetCrcArrayData(BinGeneratorWriteMode writeMode, out int sizeInBytes)
        {
            var programInfoAndSectionSize = (ProgramInfo.Size + ProgramSection.Size)*2;
            var dataSectionSize = DataSection.Size*2;
            // Example: memory size 1000, program info and section sizes adding to 100 and data
            // section size 50 give 1000/2 − 200 − 100 − 2 = 198 padding words. A zero or negative
            // result writes no padding.
            var padding = _availableDriveMemorySize/2d - programInfoAndSectionSize - dataSectionSize - 2d;
            var data = new List<ushort>();

            using (var memoryStream = new MemoryStream())
            {
                // The writer type depends on the host byte order, so the bytes are the same on
                // either kind of host.
                using (BinaryWriter stream = BitConverter.IsLittleEndian ? new String32AppendBinaryWriter(memoryStream) : (BinaryWriter)new LittleEndianBinaryWriter(memoryStream))
                {
                    ProgramInfo.WriteToFile(stream);
                    ProgramSection.WriteToFile(stream, writeMode);
                    // The padding is a double, so a fractional value adds one more word; for
                    // example 3.5 gives 4 words.
                    for (var i = 0; i < padding; i++)
                    {
                        stream.Write((ushort)0);
                    }
                    DataSection.WriteToFile(stream);
                    // Taken after the last write and before the rewind, so it is the total number
                    // of bytes written.
                    sizeInBytes = (int)memoryStream.Position;
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    using (var reader = BitConverter.IsLittleEndian ? new BinaryReader(memoryStream) : (BinaryReader)new LittleEndianBinaryReader(memoryStream))
                    {
                        // Reads the whole buffer back as unsigned 16-bit words, using the reader
                        // that matches the writer.
                        while (memoryStream.Position < memoryStream.Length)
                        {
                            data.Add(reader.ReadUInt16());
                        }
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Same write and read-back steps as GetCrcArrayData, but only program info and program
        /// section, with no padding and no data section.
        /// </summary>
        protected List<ushort> GetCrcProgramData(BinGeneratorWriteMode writeMode, out int sizeInBytes)
        {
            var data = new List<ushort>();

            using (var memoryStream = new MemoryStream())
            {
                using (BinaryWriter stream = BitConverter.IsLittleEndian ? new String32AppendBinaryWriter(memoryStream) : (BinaryWriter)new LittleEndianBinaryWriter(memoryStream))
                {
                    ProgramInfo.WriteToFile(stream);
                    ProgramSection.WriteToFile(stream, writeMode);
                    sizeInBytes = (int)memoryStream.Position;
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    using (var reader = BitConverter.IsLittleEndian ? new BinaryReader(memoryStream) : (BinaryReader)new LittleEndianBinaryReader(memoryStream))
                    {
                        while (memoryStream.Position < memoryStream.Length)
                        {
                            data.Add(reader.ReadUInt16());
                        }
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Only the data section is written. The write mode argument is not passed on, so the data
        /// section comes out the same in every mode.
        /// </summary>
        protected List<ushort> GetCrcDataSectionData(BinGeneratorWriteMode writeMode, out int sizeInBytes)
        {
            var data = new List<ushort>();

            using (var memoryStream = new MemoryStream())
            {
                using (BinaryWriter stream = BitConverter.IsLittleEndian ? new String32AppendBinaryWriter(memoryStream) : (BinaryWriter)new LittleEndianBinaryWriter(memoryStream))
                {
                    DataSection.WriteToFile(stream);
                    sizeInBytes = (int)memoryStream.Position;
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    using (var reader = BitConverter.IsLittleEndian ? new BinaryReader(memoryStream) : (BinaryReader)new LittleEndianBinaryReader(memoryStream))
                    {
                        while (memoryStream.Position < memoryStream.Length)
                        {
                            data.Add(reader.ReadUInt16());
                        }
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Checksum over the full padded image in Default mode. The byte count is not used.
        /// </summary>
        public uint GetCalculatedCrc()
        {
            int tmp;
            var data = GetCrcArrayData(BinGeneratorWriteMode.Default, out tmp).ToArray();
            return _crcGenerator.GetCrc(data);
        }

		/// <summary>
		/// Both parts are written in SequenceProgramming mode. The engineVersion argument does not
		/// change the result.
		/// </summary>
		public uint GetCalculatedCrcs(uint engineVersion)
		{
			int tmp;
			var programDataArray = GetCrcProgramData(BinGeneratorWriteMode.SequenceProgramming, out tmp).ToArray();
			var dataSectionArray = GetCrcDataSectionData(BinGeneratorWriteMode.SequenceProgramming, out tmp).ToArray();

			ushort crcDataSection;
			// An empty data section gives 0 for its half and is not passed to the generator.
			if (dataSectionArray.Length != 0)
			{
				crcDataSection = (ushort)_crcGenerator.GetCrc(dataSectionArray);
			}
			else
			{
				crcDataSection = 0;
			}

			// Both checksums are cut to 16 bits, so any higher bits from GetCrc are dropped.
			var crcHeader = (ushort)_crcGenerator.GetCrc(programDataArray);

			// The data-section CRC goes in the upper half and the header CRC in the lower half.
			// For example 0x1234 and 0xABCD give 0x1234ABCD.
			return (((uint) crcDataSection << 16) + crcHeader);
		}
    }
}
