/*
 * Compiles the shared sequence program to a binary, parses it back and checks what each section
 * holds. The checks cover the base program's block execution ids, each state's number and blocks,
 * and the transition output with its data item. They also cover shared constant data items, the
 * state name comments, the per-block extra data and the CRCs.
 */
using System.IO;
using System.Linq;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities;
using Xunit;

public class SequenceBinaryTests
{
    [Fact]
    public void CompilesASequenceProgramAndReadsItBack()
    {
        var generator = new ProgramBinaryGenerator();
        // The version set here is read back from the file and used again for the CRC check at the
        // end.
        generator.ProgramInfo.EngineVersion = 0x02010000;

        var parser = new ProgramBinaryParser();
        parser.ReadStream(new MemoryStream(generator.WriteToBinaryArray(Sequences.BaseProgramAndTwoStates())));

        var program = parser.ProgramSection;
        // Only the base program's blocks appear here; state blocks are listed under their state
        // containers.
        Assert.Equal(new uint[] { 1, 2 }, program.BlockContainers.Select(x => x.ExecutionId));
        Assert.Equal(new[] { (1, "3"), (2, "4 5") },
            program.SequenceStateContainers.Select(x => ((int)x.StateNum, string.Join(" ", x.BlockContainers.Select(b => b.ExecutionId)))));
        var transition = program.SequenceStateContainers[0].BlockContainers.Single().DiagramOutputItems.Single();
        Assert.Equal(0x20000002u, transition.IdOrAddress);
        var transitionItem = parser.DataSection.DataSectionItems.Single(x => x.Id == transition.IdOrAddress);
        Assert.Equal((ConnectionType.StateTransition, null), (transitionItem.Type, transitionItem.DataItem));
        // There are two constant data items although `TwoBlocks` runs twice; the next line asserts
        // that the base and Draining blocks' second inputs share one value.
        Assert.Equal(2, parser.DataSection.DataSectionItems.Count(x => x.Type == ConnectionType.Constant));
        Assert.Equal(program.BlockContainers[0].InputItems[1].IdOrValueOrAddr, program.SequenceStateContainers[1].BlockContainers[0].InputItems[1].IdOrValueOrAddr);

        // Comments with AssocType 1 carry state names, keyed by the same numbers as the states.
        Assert.Equal(new[] { (1u, "Filling"), (2u, "Draining") },
            parser.CommentSection.CommentContainer.Comments.Where(x => x.AssocType == 1).Select(x => (x.ExecutionId, x.Text)));
        Assert.Equal(new uint[] { 1, 2, 3, 4, 5 }, parser.ExtraSection.ExtraContainer.ExtraBlocksData.Select(x => x.ExecutionId));
        // The CRCs computed from the parsed contents for the file's engine version must equal the
        // one stored in the file.
        Assert.Equal(parser.GetCalculatedCrcs(parser.ProgramInfo.EngineVersion), parser.GetCrcFromFile());
    }
}
