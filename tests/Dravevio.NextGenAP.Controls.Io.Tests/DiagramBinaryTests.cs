/*
 * Compiles diagram hosts with ProgramBinaryGenerator and reads the bytes back with
 * ProgramBinaryParser. For both engine versions it checks block containers, input items, data
 * section items, comments, block coordinates, CRCs and the file size. Smaller tests cover text
 * with umlauts, the refusal of empty, missing and foreign binaries, the CRC routine, the encoding
 * of constants, the parsing of a block's output value, and how parameters, repeated constants and
 * history inputs are written. ConstantOf turns a Constant data item into its integer and its
 * number of decimals for the assertions.
 */
using System.IO;
using System.Linq;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection.DataItems;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
using Dravevio.NextGenAP.Controls.IOGroups;
using Xunit;

public class DiagramBinaryTests
{
    private static ProgramBinaryParser ReadBack(byte[] binary)
    {
        var parser = new ProgramBinaryParser();
        parser.ReadStream(new MemoryStream(binary));
        return parser;
    }

    [Theory]
    [InlineData(0x01000000u)]
    [InlineData(0x02000000u)]
    public void CompilesADiagramAndReadsItBack(uint engineVersion)
    {
        var generator = new ProgramBinaryGenerator();
        generator.ProgramInfo.EngineVersion = engineVersion;

        var parser = ReadBack(generator.WriteToBinaryArray(Diagrams.TwoBlocks()));

        Assert.Equal(engineVersion, parser.ProgramInfo.EngineVersion);
        var blocks = parser.ProgramSection.BlockContainers;
        // Block 10 gets execution id 1 and block 20 gets id 2.
        Assert.Equal(new[] { (10, BlockContainer.BlockTypes.Boolean, 1u), (20, BlockContainer.BlockTypes.Numeric, 2u) },
            blocks.Select(x => ((int)x.BlockId, x.BlockType, x.ExecutionId)));
        // Data ids are handed out from 0x10000001 upward in the order the inputs, and then the
        // diagram output, are met. The drive input keeps its own id, and the input fed by another
        // block holds that block's execution id, 1, instead of a data id.
        Assert.Equal(new[]
            {
                (InputItem.InputType.Boolean, ConnectionType.Parameter, Diagrams.DriveInputId),
                (InputItem.InputType.InvertedBoolean, ConnectionType.Constant, 0x10000001u),
                (InputItem.InputType.Numeric, ConnectionType.Constant, 0x10000002u),
                (InputItem.InputType.Numeric, ConnectionType.Parameter, 0x10000003u),
                (InputItem.InputType.InvertedBoolean, ConnectionType.OutputOfBlock, 1u)
            },
            blocks.SelectMany(x => x.InputItems).Select(x => (x.Type, x.Connection, x.IdOrValueOrAddr)));
        // The diagram output takes the next id, 0x10000004.
        Assert.Equal(0x10000004u, blocks[1].DiagramOutputItems.Single().IdOrAddress);

        var items = parser.DataSection.DataSectionItems;
        // The data section lists the items in the order their ids were given, with the drive input
        // first.
        Assert.Equal(new[] { Diagrams.DriveInputId, 0x10000001u, 0x10000002u, 0x10000003u, 0x10000004u }, items.Select(x => x.Id));
        var driveInput = (Parameter)items[0].DataItem;
        Assert.Equal((Diagrams.DriveInputAddress, 7u), (driveInput.ParGroupIdxBit, driveInput.ParValue));
        Assert.Equal((0, 0), ConstantOf(items[1].DataItem));
        // ConstantOf gives -25 with one decimal, which is -2.5.
        Assert.Equal((-25, 1), ConstantOf(items[2].DataItem));
        Assert.Equal(Diagrams.ParameterAddress, ((Parameter)items[3].DataItem).ParGroupIdxBit);
        Assert.Equal(Diagrams.OutputParameterAddress, ((Parameter)items[4].DataItem).ParGroupIdxBit);

        var comments = parser.CommentSection.CommentContainer.Comments;
        // Comments are keyed by execution id and pin number, and each holds header and content
        // joined by '|'.
        Assert.Contains(comments, x => x.ExecutionId == 1 && x.PinNumber == 1 && x.Text == "Start|button");
        Assert.Contains(comments, x => x.ExecutionId == 2 && x.PinNumber == 1 && x.Text == "Speed|rpm");
        Assert.Contains(comments, x => x.ExecutionId == 2 && x.PinNumber == 0xF001 && x.Text == "Out|torque");
        // The extra section keeps each block's coordinates under its execution id.
        Assert.Equal(new[] { (1u, 10u, 20u), (2u, 20u, 40u) },
            parser.ExtraSection.ExtraContainer.ExtraBlocksData.Select(x => (x.ExecutionId, x.CoordX, x.CoordY)));

        // Engine version 1 has a single CRC and version 2 has the per-engine form; either must
        // equal the CRC stored in the file.
        var calculated = engineVersion == 0x01000000u ? parser.GetCalculatedCrc() : parser.GetCalculatedCrcs(engineVersion);
        Assert.Equal(calculated, parser.GetCrcFromFile());
        var info = parser.ProgramInfo;
        // A version 1 binary is 2048 bytes here. A version 2 binary is the three ProgramInfo sizes
        // added, times 4, plus 4 bytes; for example, sizes 10, 20 and 30 give 244.
        Assert.Equal(engineVersion == 0x01000000u ? 2048 : (info.Size + info.ProgramSectionSize + info.DataSectionSize) * 4 + 4, generator.SizeInBytes);
    }

    [Fact]
    public void KeepsTheDescriptionAndLabelsWithUmlauts()
    {
        // An umlaut goes into a label here and into the description below. Both must survive the
        // round trip, so neither can be written as ASCII.
        var host = Diagrams.TwoBlocks();
        ((BlockElement)host.Items[0]).InputPlaceholders[0].IoElement.LabelContent = "Knopf grün";
        var generator = new ProgramBinaryGenerator();
        generator.ProgramInfo.EngineVersion = 0x02000000;
        generator.ProgramInfo.DescText = "Füllstand";

        var parser = ReadBack(generator.WriteToBinaryArray(host));

        Assert.Equal("Füllstand", parser.ProgramInfo.DescText);
        Assert.Contains(parser.CommentSection.CommentContainer.Comments, x => x.ExecutionId == 1 && x.PinNumber == 1 && x.Text == "Start|Knopf grün");
        Assert.Equal(2, parser.ExtraSection.ExtraContainer.ExtraBlocksData.Count);
        // The stored CRC must still match with the umlauts in place.
        Assert.Equal(parser.GetCalculatedCrcs(0x02000000), parser.GetCrcFromFile());
    }

    [Fact]
    public void RefusesEmptyMissingAndForeignBinaries()
    {
        var parser = new ProgramBinaryParser();
        // An empty stream gives a FileFormatException, and a missing path gives a
        // FileNotFoundException.
        Assert.Throws<FileFormatException>(() => parser.ReadStream(new MemoryStream()));
        Assert.Throws<FileNotFoundException>(() => parser.ReadFile(Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".mod")));
        var binary = new ProgramBinaryGenerator().WriteToBinaryArray(Diagrams.TwoBlocks());
        // Byte 4 is the byte the reader checks for the first container's type. Setting it to Block
        // makes the reader refuse that container with the message below.
        binary[4] = (byte)ContainerType.Block;
        Assert.Equal("The container is not a program info container.", Assert.Throws<System.Exception>(() => parser.ReadStream(new MemoryStream(binary))).Message);
    }

    [Fact]
    public void CalculatesTheCrc16OfModbus()
    {
        var data = System.Text.Encoding.ASCII.GetBytes("12345678");
        // The eight ASCII bytes become four 16-bit words with the first byte low, so "12" gives
        // 0x3231.
        var words = Enumerable.Range(0, 4).Select(i => System.BitConverter.ToUInt16(data, 2 * i)).ToArray();
        Assert.Equal(0x37DDu, new CrcGenerator().GetCrc(words));
    }

    /// <summary>
    /// A constant is written as an integer and a count of decimals. "1.25" gives 125 with 2, "-0.5"
    /// gives -5 with 1, "True" gives 1, and an empty string gives 0 with none.
    /// </summary>
    [Theory]
    [InlineData("10", 10, 0)]
    [InlineData("100", 100, 0)]
    [InlineData("0", 0, 0)]
    [InlineData("1.25", 125, 2)]
    [InlineData("-0.5", -5, 1)]
    [InlineData("True", 1, 0)]
    [InlineData("", 0, 0)]
    public void WritesConstantsAsIntegerAndDecimals(string value, int expected, int decimals)
    {
        var constant = new Constant();
        constant.ProcessData(new Dravevio.NextGenAP.Controls.Io.StateProvider.Entities.IoState { Value = value });
        Assert.Equal((expected, decimals), ConstantOf(constant));
    }

    [Fact]
    public void ReadsTheOutputValueOfABlockAsAFloat()
    {
        // The fields are written in the order Parse reads them: block id, block type, a uint 1,
        // the output value as a 32-bit float and a trailing uint 0.
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write((ushort)10);
        writer.Write((ushort)BlockContainer.BlockTypes.Numeric);
        writer.Write(1u);
        writer.Write(2.5f);
        writer.Write(0u);
        stream.Position = 0;

        var container = new BlockContainer();
        container.Parse(new BinaryReader(stream));

        Assert.Equal(2.5f, container.OutputVal);
    }

    [Fact]
    public void LeavesOutUnaddressedParametersSharesConstantsAndWritesHistoryInputs()
    {
        var history = Diagrams.Input<AnalogInputPlaceholder>(Diagrams.Element<ConstantNumericIoElement>("H", "4"));
        // Setting the group to HistoryIoGroup is what makes this input a history input.
        history.IoGroup = new HistoryIoGroup();
        // Two inputs hold equal constants "3", and one holds a parameter built with 0.
        var block = Diagrams.Block(BlockType.Numeric, 20, 1,
            Diagrams.Input<AnalogInputPlaceholder>(Diagrams.Parameter<ParameterNumericIoElement>(0)),
            Diagrams.Input<AnalogInputPlaceholder>(Diagrams.Element<ConstantNumericIoElement>("C", "3")),
            Diagrams.Input<AnalogInputPlaceholder>(Diagrams.Element<ConstantNumericIoElement>("C", "3")),
            history);
        block.AddDiagramOutput(Diagrams.Parameter<ParameterNumericDiagramOutput>(0));
        var host = new DiagramHost();
        host.Items.Add(block);
        var generator = new ProgramBinaryGenerator();
        generator.ProgramInfo.EngineVersion = 0x02000000;

        var parser = ReadBack(generator.WriteToBinaryArray(host));

        // Only two data items are written: one shared by both "3" constants and one for the
        // history value 4. The parameters built with 0 get no item.
        Assert.Equal(new[] { (0x10000001u, 3), (0x10000002u, 4) },
            parser.DataSection.DataSectionItems.Select(x => (x.Id, ConstantOf(x.DataItem).Value)));
        var container = parser.ProgramSection.BlockContainers.Single();
        // The parameter input keeps 0 as its value, both constant inputs point at the same item,
        // and the history input is written with connection type History.
        Assert.Equal(new[] { (ConnectionType.Parameter, 0u), (ConnectionType.Constant, 0x10000001u), (ConnectionType.Constant, 0x10000001u), (ConnectionType.History, 0x10000002u) },
            container.InputItems.Select(x => (x.Connection, x.IdOrValueOrAddr)));
        // The diagram output parameter built with 0 is left out as well.
        Assert.Empty(container.DiagramOutputItems);
    }

    [Fact]
    public void WriteToFileWritesTheBytesOfWriteToBinaryArray()
    {
        var path = Path.GetTempFileName();
        try
        {
            new ProgramBinaryGenerator().WriteToFile(path, Diagrams.TwoBlocks());
            // Two separate generators must give the same bytes, so the file has to match a fresh
            // WriteToBinaryArray.
            Assert.Equal(new ProgramBinaryGenerator().WriteToBinaryArray(Diagrams.TwoBlocks()), File.ReadAllBytes(path));
        }
        finally
        {
            // This runs even when the assertion fails, so the temporary file is always removed.
            File.Delete(path);
        }
    }

    internal static (int Value, int Decimals) ConstantOf(IDataItem item)
    {
        var constant = (Constant)item;
        // The value bytes are read as an Int32 in machine byte order. The decimals sit in the bits
        // of DisplayFormat above its low byte, so a DisplayFormat of 0x0100 means one decimal.
        return (System.BitConverter.ToInt32(constant.Value, 0), constant.DisplayFormat >> 8);
    }
}
