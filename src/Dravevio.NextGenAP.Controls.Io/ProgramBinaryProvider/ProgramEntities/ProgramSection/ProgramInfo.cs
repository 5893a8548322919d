/*
 * Holds the program-info header of a program binary and moves it to and from a stream. Callers set
 * the version and section fields and DescText, then call ProcessData, which clears Passcode and
 * Padding, derives DescLen and Size and stamps the container type, before WriteToFile writes the
 * fields in a fixed order. Parse reads that layout back and rejects a header whose container type
 * is not ProgramInfo. Both methods switch the order of each pair of 16-bit fields on
 * BitConverter.IsLittleEndian, so the two stay mirror images of each other.
 */
namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection
{
	public class ProgramInfo
	{
		private ContainerType _typeInt;

		private ushort _size;

		private uint _userVersion;

		private uint _engineVersion;

		private uint _blockLibraryVersion;

		private uint _passcode;

		private ushort _programSectionSize;

		private ushort _dataSectionSize;

		private ushort _descLen;

		private ushort _padding;

		private string _descText;

		public ContainerType TypeInt
		{
			get
			{
				return _typeInt;
			}
			internal set
			{
				_typeInt = value;
			}
		}

		public ushort Size
		{
			get
			{
				return _size;
			}
			internal set
			{
				_size = value;
			}
		}

		public uint UserVersion
		{
			get
			{
				return _userVersion;
			}
			set
			{
				_userVersion = value;
			}
		}

		public uint EngineVersion
		{
			get
			{
				return _engineVersion;
			}
			set
			{
				_engineVersion = value;
			}
		}

		public uint BlockLibraryVersion
		{
			get
			{
				return _blockLibraryVersion;
			}
			set
			{
				_blockLibraryVersion = value;
			}
		}

		public uint Passcode
		{
			get
			{
				return _passcode;
			}
			private set
			{
				_passcode = value;
			}
		}

		public ushort ProgramSectionSize
		{
			get
			{
				return _programSectionSize;
			}
			internal set
			{
				_programSectionSize = value;
			}
		}

		public ushort DataSectionSize
		{
			get
			{
				return _dataSectionSize;
			}
			internal set
			{
				_dataSectionSize = value;
			}
		}

		public ushort DescLen
		{
			get
			{
				return _descLen;
			}
			private set
			{
				_descLen = value;
			}
		}

		public ushort Padding
		{
			get
			{
				return _padding;
			}
			private set
			{
				_padding = value;
			}
		}

		public string DescText
		{
			get
			{
				return _descText;
			}
			set
			{
				_descText = value;
			}
		}

		/// <summary>
		/// DescText starts empty rather than null, so ProcessData can take its Length right after
		/// construction.
		/// </summary>
		public ProgramInfo()
		{
			DescText = string.Empty;
		}

		/// <summary>
		/// Must run before WriteToFile. DescLen is set before CalculateSize, so the size includes
		/// the current text. TypeInt is assigned only after the size is computed.
		/// </summary>
		public void ProcessData()
		{
			Passcode = 0u;
			Padding = 0;
			// This is the character count, cast to ushort, so a text longer than 65535 characters
			// wraps.
			DescLen = (ushort)DescText.Length;
			Size = (ushort)CalculateSize();
			TypeInt = ContainerType.ProgramInfo;
		}

		/// <summary>
		/// Adds up the 32-bit block counts that BinaryHelper gives for each header field and for
		/// the text, in the order they are written. ProcessData narrows the total to ushort.
		/// </summary>
		private uint CalculateSize()
		{
			return (uint)(BinaryHelper.GetNumberOf32BitBlocks((ushort)TypeInt) + BinaryHelper.GetNumberOf32BitBlocks(Size) + BinaryHelper.GetNumberOf32BitBlocks(UserVersion) + BinaryHelper.GetNumberOf32BitBlocks(EngineVersion) + BinaryHelper.GetNumberOf32BitBlocks(BlockLibraryVersion) + BinaryHelper.GetNumberOf32BitBlocks(Passcode) + BinaryHelper.GetNumberOf32BitBlocks(ProgramSectionSize) + BinaryHelper.GetNumberOf32BitBlocks(DataSectionSize) + BinaryHelper.GetNumberOf32BitBlocks(DescLen) + BinaryHelper.GetNumberOf32BitBlocks(Padding) + BinaryHelper.GetNumberOf32BitBlocks(DescText));
		}

		public void WriteToFile(System.IO.BinaryWriter writer)
		{
			// Each pair of ushort fields is written in swapped order when the host is not
			// little-endian. Parse applies the same swap, so both methods must change together.
			if (System.BitConverter.IsLittleEndian)
			{
				writer.Write((ushort)TypeInt);
				writer.Write(Size);
			}
			else
			{
				writer.Write(Size);
				writer.Write((ushort)TypeInt);
			}
			writer.Write(UserVersion);
			writer.Write(EngineVersion);
			writer.Write(BlockLibraryVersion);
			writer.Write(Passcode);
			if (System.BitConverter.IsLittleEndian)
			{
				writer.Write(ProgramSectionSize);
				writer.Write(DataSectionSize);
			}
			else
			{
				writer.Write(DataSectionSize);
				writer.Write(ProgramSectionSize);
			}
			if (System.BitConverter.IsLittleEndian)
			{
				writer.Write(DescLen);
				writer.Write(Padding);
			}
			else
			{
				writer.Write(Padding);
				writer.Write(DescLen);
			}
			writer.Write(DescText);
		}

		public void Parse(System.IO.BinaryReader reader)
		{
			if (System.BitConverter.IsLittleEndian)
			{
				TypeInt = (ContainerType)reader.ReadUInt16();
				Size = reader.ReadUInt16();
			}
			else
			{
				Size = reader.ReadUInt16();
				TypeInt = (ContainerType)reader.ReadUInt16();
			}
			// Only the first two fields have been read at this point. A wrong type throws with
			// message resource 1056, and nothing after it is read.
			if (TypeInt != ContainerType.ProgramInfo)
			{
				throw new System.Exception(Resources.Messages.GetString(1056));
			}
			UserVersion = reader.ReadUInt32();
			EngineVersion = reader.ReadUInt32();
			BlockLibraryVersion = reader.ReadUInt32();
			Passcode = reader.ReadUInt32();
			if (System.BitConverter.IsLittleEndian)
			{
				ProgramSectionSize = reader.ReadUInt16();
				DataSectionSize = reader.ReadUInt16();
			}
			else
			{
				DataSectionSize = reader.ReadUInt16();
				ProgramSectionSize = reader.ReadUInt16();
			}
			if (System.BitConverter.IsLittleEndian)
			{
				DescLen = reader.ReadUInt16();
				Padding = reader.ReadUInt16();
			}
			else
			{
				Padding = reader.ReadUInt16();
				DescLen = reader.ReadUInt16();
			}
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			// Reads exactly DescLen characters, decoded with the reader's encoding.
			DescText = stringBuilder.Append(reader.ReadChars(DescLen)).ToString();
			// Works out how many bytes the text fills once rounded up to whole 32-bit blocks. For
			// example, if the helpers give 8 for a 5-character text, 3 more characters are read.
			int sizeOfTextCeiling32BitBlocks = (int)BinaryHelper.Get32BitBlocksInBytes((ushort)BinaryHelper.GetNumberOf32BitBlocks(DescText));
			// Reads past the padding after the text so the reader is positioned after it. The
			// builder's contents are not used afterwards, because DescText was already set.
			stringBuilder.Append(reader.ReadChars(sizeOfTextCeiling32BitBlocks - DescLen));
		}
	}
}
