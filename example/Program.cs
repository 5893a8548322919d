// Compiles a small diagram, built with the editor stand-ins, into a program binary file,
// reads the file back and prints what it holds.
using System;
using System.IO;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection.DataItems;

internal static class Program
{
    /// <summary>
    /// Main runs three steps in order: it builds the diagram in a DiagramHost, writes it with
    /// ProgramBinaryGenerator to a file, then reads that same path with ProgramBinaryParser and
    /// prints the parsed sections, so the read only sees what the write just produced.
    /// </summary>
    private static void Main()
    {
        // A boolean block fed by a drive input, whose output feeds a numeric block with a constant;
        // the numeric block writes a parameter.
        var driveInput = new DigitalInputPlaceholder();
        driveInput.SetIoElement(new DigitalIoElement("Start", "DI1") { IoElementIdentifier = 5, ParameterAddress = 0x00010002, ParameterAddressType = 1, LabelHeader = "Start", LabelContent = "button" });
        var first = new BlockElement(BlockType.Boolean) { BlockIdentifier = 10, ExecutionId = 1, Order = 1, X = 40, Y = 60 };
        first.InputPlaceholders.Add(driveInput);

        var constant = new AnalogInputPlaceholder();
        var speed = new ConstantNumericIoElement("Speed", "C1") { LabelHeader = "Speed", LabelContent = "rpm" };
        speed.SetValue("12.5");
        constant.SetIoElement(speed);
        // This placeholder gets no IO element of its own; its only source is the connection added
        // below from the first block's output.
        var connected = new DigitalInputPlaceholder();
        var second = new BlockElement(BlockType.Numeric) { BlockIdentifier = 20, ExecutionId = 2, Order = 2, X = 200, Y = 60 };
        second.InputPlaceholders.Add(constant);
        second.InputPlaceholders.Add(connected);
        // The diagram output carries its parameter address and address type, which later print as
        // the block's diagram output item.
        second.AddDiagramOutput(new ParameterNumericDiagramOutput("Torque", "P5.6") { ParameterAddress = 0x00050006, ParameterAddressType = 1 });

        var host = new DiagramHost();
        host.Items.Add(first);
        host.Items.Add(second);
        // Links the boolean block's output placeholder to the numeric block's empty input,
        // chaining the two blocks.
        host.AddConnection(first.OutputPlaceholder, connected);

        var path = Path.Combine(Path.GetTempPath(), "example.mod");
        var generator = new ProgramBinaryGenerator();
        // Set before WriteToFile so the value goes into the file; the parser's ProgramInfo then
        // shows it back as eight hex digits.
        generator.ProgramInfo.EngineVersion = 0x02000000;
        generator.WriteToFile(path, host);

        var parser = new ProgramBinaryParser();
        parser.ReadFile(path);
        Console.WriteLine($"{path}: {new FileInfo(path).Length} bytes, engine version {parser.ProgramInfo.EngineVersion:X8}");
        // Each block container lists its inputs, with connection type and a single id, value or
        // address field, and then its diagram outputs.
        foreach (var block in parser.ProgramSection.BlockContainers)
        {
            Console.WriteLine($"block {block.BlockId} ({block.BlockType}), execution id {block.ExecutionId}, at {block.CoordX},{block.CoordY}");
            foreach (var input in block.InputItems)
                Console.WriteLine($"  input {input.Type}: {input.Connection} 0x{input.IdOrValueOrAddr:X8}");
            foreach (var output in block.DiagramOutputItems)
                Console.WriteLine($"  diagram output 0x{output.IdOrAddress:X8}");
        }

        foreach (var item in parser.DataSection.DataSectionItems)
        {
            // For a constant, the first four bytes of Value are read as an Int32 in machine byte
            // order, and DisplayFormat shifted right by 8 is printed as decimals, e.g. 0x0200
            // gives 2; parameters print their address, and any other item prints nothing extra.
            var detail = item.DataItem is Constant c ? $"value {BitConverter.ToInt32(c.Value, 0)}, {c.DisplayFormat >> 8} decimals"
                : item.DataItem is Parameter p ? $"address 0x{p.ParGroupIdxBit:X8}" : string.Empty;
            Console.WriteLine($"data item 0x{item.Id:X8} {item.Type} {detail}");
        }

        // Comments are keyed by block execution id and pin number rather than block identifier.
        foreach (var comment in parser.CommentSection.CommentContainer.Comments)
            Console.WriteLine($"comment of block {comment.ExecutionId} pin 0x{comment.PinNumber:X}: \"{comment.Text}\"");

        var crcRead = parser.GetCrcFromFile();
        // The CRC is recalculated for the engine version read from the file and compared with the
        // stored one; a mismatch prints DIFFERENT.
        var crcCalculated = parser.GetCalculatedCrcs(parser.ProgramInfo.EngineVersion);
        Console.WriteLine($"CRC read 0x{crcRead:X8}, calculated 0x{crcCalculated:X8}: {(crcRead == crcCalculated ? "equal" : "DIFFERENT")}");
    }
}
