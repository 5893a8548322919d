/*
 * Reads block definition files written by BlockDefinitionFiles through
 * BlockDefinitionFileBlockFactory and checks the values it parses. AllLists builds one list of
 * each list type the tests read. ParserOf reaches the factory's private parser by reflection so
 * the lists themselves can be checked. The tests cover the long engine version 2 header, both raw
 * and in a compressed UFF container, the short header in an uncompressed container, reading the
 * version alone, and the refusal of missing, empty and overlong input.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider;
using Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities;
using Dravevio.NextGenAP.Controls.Io.ElementFactories;
using Xunit;
using static BlockDefinitionFiles;

public class BlockDefinitionTests
{
    private const uint EngineVersion2 = 0x02000000;

    private static BlockDefinitionFiles AllLists()
    {
        // As the assertions below show, list types 0 to 4 are outputs, inputs, boolean blocks,
        // numeric blocks and states, and types 8, 9 and 10 are block, output and input groups.
        return new BlockDefinitionFiles()
            .List(0, IoItem(0, "Relay|DO1", 101, 1, 0x00020003, 9))
            .List(1, IoItem(2, "Enable|DI1", 201, 3, 0x00040005, 0), IoItem(1, "Speed|AI1", 202, 2, 0x1000, 0))
            .List(2, BlockItem(0, 1, "AND", new[] { PinGroupItem(0, Pin(0, "In1"), Pin(2, "In2")), PinGroupItem(1, Pin(0, "In3")), PinGroupItem(3, Pin(0, "Last")) }, Pin(0, "Out")))
            .List(3, BlockItem(1, 2, "ADD", new[] { PinGroupItem(0, Pin(1, "A"), Pin(3, "B")) }, Pin(1, "Sum")))
            .List(4, StateItem(1, "Idle"))
            .List(8, GroupItem("Logic", 1, 2))
            .List(9, GroupItem("Relays", 101))
            .List(10, GroupItem("Buttons", 201, 202));
    }

    private static BlockDefinitionParser ParserOf(BlockDefinitionFileBlockFactory factory)
    {
        // If the field is renamed, GetField returns null and the GetValue call then throws a
        // NullReferenceException.
        return (BlockDefinitionParser)typeof(BlockDefinitionFileBlockFactory)
            .GetField("_parser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(factory);
    }

    [Fact]
    public void ReadsEveryListRawAndFromACompressedUffContainer()
    {
        // Giving a block limit makes File write the engine version 2 header; apConfig 1 is what
        // turns SequenceProgrammingSupported on below.
        var file = AllLists().File(0x00010203, 4096, 100, 1);

        foreach (var data in new[] { file, InUffContainer(file, true) })
        {
            // A new factory for each round keeps values read from the raw file out of the
            // container round.
            var factory = new BlockDefinitionFileBlockFactory { ApEngineVersion = EngineVersion2 };
            // ParseBlockFile hands back the bytes it was given, including the container bytes, not
            // the unpacked file.
            Assert.Equal(data, factory.ParseBlockFile(data));

            Assert.Equal((0x00010203u, 4096u, 100u, true),
                (factory.BlockLibraryVersion, factory.AvailableDriveMemorySize, factory.BlockLimit, factory.SequenceProgrammingSupported));
            var parser = ParserOf(factory);
            var output = parser.Outputs.Items.Single();
            // Address type 1 is read as ParameterGroupAndIndex.
            Assert.Equal(("Relay|DO1", 101u, PinElement.PinAddressType.ParameterGroupAndIndex, 0x00020003u, 9u),
                (output.PinElement.TextData, output.Id, output.PinAddressType, output.PinAddress, output.PinInitValue));
            // Pin type 2 reads as InvertedBoolean and pin type 1 as Numeric.
            Assert.Equal(new[] { (PinElement.PinType.InvertedBoolean, 201u, 0x00040005u), (PinElement.PinType.Numeric, 202u, 0x1000u) },
                parser.Inputs.Items.Select(x => (x.PinElement.PinDataType, x.Id, x.PinAddress)));

            var and = parser.BooleanBlocks.Items.Single();
            Assert.Equal((1u, "AND", Block.BlockTypeEnum.Boolean), (and.BlockIdentifier, and.BlockNameText, and.BlockType));
            // Pin group types 0, 1 and 3 read as Fixed, Additive and Hidden.
            Assert.Equal("Fixed Additive Hidden", string.Join(" ", and.InputPinGroups.Select(x => x.Type)));
            Assert.Equal(new[] { "In1", "In2" }, and.InputPinGroups[0].Pins.Select(x => x.TextData));
            Assert.Equal("Out", and.OutputPins.Single().TextData);
            var add = parser.NumericBlocks.Items.Single();
            // Pin type 3 reads as InvertedNumeric.
            Assert.Equal((2u, "Sum", PinElement.PinType.InvertedNumeric), (add.BlockIdentifier, add.OutputPins.Single().TextData, add.InputPinGroups[0].Pins[1].PinDataType));

            Assert.Equal((1u, "Idle"), (parser.States.Items.Single().SequenceId, parser.States.Items.Single().TextData));
            Assert.Equal(new uint[] { 1, 2 }, parser.BlockGroups.Items.Single().IDdata);
            Assert.Equal("Relays", parser.OutputGroups.Items.Single().TextData);
            Assert.Equal(("Buttons", 2), (parser.InputGroups.Items.Single().TextData, (int)parser.InputGroups.Items.Single().NumOfIDs));
            Assert.Equal(BlockDefinitionParser.ListType.InputGroups, parser.InputGroups.ListType);
        }
    }

    [Fact]
    public void EngineVersion1HasTheShortHeaderAndTheVersionCanBeReadAlone()
    {
        var file = AllLists().File(0x00010203, 4096);
        var factory = new BlockDefinitionFileBlockFactory { ApEngineVersion = 0x01000000 };
        factory.ParseBlockFile(InUffContainer(file, false));
        // The short header still leads to the lists, as the two inputs show, while the block limit
        // stays 0 and sequence programming stays off.
        Assert.Equal((4096u, 0u, false, 2), (factory.AvailableDriveMemorySize, factory.BlockLimit, factory.SequenceProgrammingSupported, ParserOf(factory).Inputs.Items.Count));

        var versionOnly = new BlockDefinitionFileBlockFactory();
        // The version is taken from the first four bytes; no lists are read, so Outputs stays
        // null.
        versionOnly.ParseBlockFileVersion(Concat(U32(0x00020001), new byte[] { 0xFF, 0xFF }));
        Assert.Equal(0x00020001u, versionOnly.BlockLibraryVersion);
        Assert.Null(ParserOf(versionOnly).Outputs);
    }

    [Fact]
    public void RefusesMissingEmptyAndOverlongFiles()
    {
        var factory = new BlockDefinitionFileBlockFactory();
        Assert.Throws<FileNotFoundException>(() => factory.ParseBlockFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ebd")));
        // An empty array fails with an exception that wraps one whose message is "Empty File!".
        Assert.Equal("Empty File!", Assert.Throws<Exception>(() => factory.ParseBlockFile(new byte[0])).InnerException.Message);

        // Assert.Throws wants exactly Exception here. Four zero bytes or the pair 0, 1 after the
        // file are refused, while three zero bytes still parse with the lists intact.
        var file = AllLists().File(1, 2);
        Assert.Throws<Exception>(() => factory.ParseBlockFile(Concat(file, new byte[4])));
        Assert.Throws<Exception>(() => factory.ParseBlockFile(Concat(file, new byte[] { 0, 1 })));
        factory.ParseBlockFile(Concat(file, new byte[3]));
        Assert.Single(ParserOf(factory).States.Items);
    }
}
