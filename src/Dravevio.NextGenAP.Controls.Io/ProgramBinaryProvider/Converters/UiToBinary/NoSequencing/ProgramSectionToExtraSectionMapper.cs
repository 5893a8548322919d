/*
 * Fills an extra section from a finished program section by passing the whole source to the
 * target's own ProcessData. The export lets callers find this mapper as the resolver for this pair
 * of types.
 */
using System.ComponentModel.Composition;

using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ExtraSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Core.Converters;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.UiToBinary.NoSequencing
{
    [Export(typeof(IMappingResolver<ProgramSection, ExtraSection>))]
    public class ProgramSectionToExtraSectionMapper : MappingResolver<ProgramSection, ExtraSection>
    {
        public override void Map(ProgramSection sourceInstance, ref ExtraSection targetInstance)
        {
            targetInstance.ProcessData(sourceInstance);
        }
    }
}
