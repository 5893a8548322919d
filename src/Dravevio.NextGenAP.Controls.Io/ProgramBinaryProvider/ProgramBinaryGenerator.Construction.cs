using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ExtraSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Controls.Io.StateProvider;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider
{
    public partial class ProgramBinaryGenerator
    {
        /// <summary>
        /// Creates a generator for a drive with the given memory size, with empty program info and sections.
        /// </summary>
        /// <param name="availableMemorySize">The memory size of the drive in bytes.</param>
        public ProgramBinaryGenerator(uint availableMemorySize)
            : base(availableMemorySize)
        {
            // Every section and the state provider are created here, so none of them is null after
            // construction.
            ProgramInfo = new ProgramInfo();
            ProgramSection = new ProgramSection();
            DataSection = new DataSection();
            CommentSection = new CommentSection();
            ExtraSection = new ExtraSection();
            _stateProvider = new DiagramStateProvider();
        }
    }
}
