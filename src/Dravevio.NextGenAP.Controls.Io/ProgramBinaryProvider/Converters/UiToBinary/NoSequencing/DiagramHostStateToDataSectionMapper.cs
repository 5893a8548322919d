/*
 * Builds a program data section from a diagram host state. For each block it collects the IO
 * states behind input placeholders and nested diagram placeholders, gives each new one a data
 * section item and a sequential address, and records the IoState-to-address mapping. The mapping
 * is read from and written back to Properties under BinaryProcessor.ValueIoAddressesNextStart, so
 * addresses assigned earlier are kept and not handed out again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection;
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
using Dravevio.NextGenAP.Core.Converters;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.UiToBinary.NoSequencing
{
    [Export(typeof(IMappingResolver<DiagramHostState, DataSection>))]
    public class DiagramHostStateToDataSectionMapper : MappingResolver<DiagramHostState, DataSection>
    {
        public override void Map(DiagramHostState sourceInstance, ref DataSection targetInstance)
        {
            Dictionary<IoState, uint> ioElementAddressMapping;

            // A missing key or a stored value of another type both start from an empty mapping.
            if (Properties.ContainsKey(BinaryProcessor.ValueIoAddressesNextStart))
            {
                ioElementAddressMapping = Properties[BinaryProcessor.ValueIoAddressesNextStart] as Dictionary<IoState, uint>;
                if (ioElementAddressMapping == null)
                    ioElementAddressMapping = new Dictionary<IoState, uint>();
            }

            else
            {
                ioElementAddressMapping = new Dictionary<IoState, uint>();
            }

            if (targetInstance.DataSectionItems == null)
                targetInstance.DataSectionItems = new List<DataSectionItem>();

            // This is the candidate first address. The loop walks the existing mapping once, in
            // enumeration order, and bumps the candidate whenever an entry holds exactly its
            // current value. For example, entries 0x10000001 then 0x10000002 give 0x10000003. The
            // loop stops once the candidate passes 0x1FFFFFFF.
            uint maxAddressValue = 0x10000001;

            foreach (KeyValuePair<IoState, uint> pair in ioElementAddressMapping)
            {
                if (pair.Value == maxAddressValue)
                    maxAddressValue++;
                if (maxAddressValue > 0x1FFFFFFF)
                    break;
            }

            foreach (var blockState in sourceInstance.Blocks)
            {
                // Only placeholders whose type derives from BooleanInputPlaceholder or
                // NumericInputPlaceholder and whose IO element has a non-blank ShortName are
                // taken. The second query adds IO states reached through a nested diagram
                // placeholder, whatever the placeholder type.
                List<IoState> placeholderStates = new List<IoState>();
                placeholderStates.AddRange(
                    blockState.PlaseholderStates.Where(
                        x => x.IoElementState != null &&
                             (Type.GetType(x.Type).IsSubclassOf(typeof(BooleanInputPlaceholder)) ||
                              Type.GetType(x.Type).IsSubclassOf(typeof(NumericInputPlaceholder))) &&
                             !string.IsNullOrWhiteSpace(x.IoElementState.ShortName)).Select(x => (IoState)x.IoElementState));
                placeholderStates.AddRange(
                    blockState.PlaseholderStates.Where(
                        x => x.IoElementState != null &&
                             x.IoElementState.DiagramPlaceholderState != null &&
                             x.IoElementState.DiagramPlaceholderState.IoElementState != null)
                        .Select(x => (IoState)x.IoElementState.DiagramPlaceholderState.IoElementState));

                // The keys are snapshotted per block, after earlier blocks' mappings were added,
                // so IOs mapped earlier are skipped. maxAddressValue goes by ref so numbering
                // continues across blocks.
                List<IoState> dicIoList = ioElementAddressMapping.Select(x => x.Key).ToList();
                foreach (KeyValuePair<IoState, uint> pair in ProcessValidIoStates(dicIoList, placeholderStates, targetInstance, ref maxAddressValue))
                    ioElementAddressMapping.Add(pair.Key, pair.Value);
            }
            // The sum covers every item in the section, including items present before this call,
            // and the cast keeps only its low 16 bits.
            targetInstance.Size = (ushort)CalculateSize(targetInstance);

            // The old entry is removed before the add so Add finds the key free and stores the
            // updated mapping.
            Properties.Remove(BinaryProcessor.ValueIoAddressesNextStart);
            Properties.Add(BinaryProcessor.ValueIoAddressesNextStart, ioElementAddressMapping);
        }

        private Dictionary<IoState, uint> ProcessValidIoStates(List<IoState> alreadyMappedIos, List<IoState> mustBeMappedIos, DataSection dataSection,
            ref uint maxAddressValue)
        {
            Dictionary<IoState, uint> newMappings = new Dictionary<IoState, uint>();
            uint newAddress = maxAddressValue;

            foreach (IoState io in mustBeMappedIos)
            {
                Type t = Type.GetType(io.Type);

                // The duplicate test depends on the element kind. Constants match by type and
                // value, IO elements and analog/digital outputs by type and identifier, parameters
                // by type and parameter address, and state-transition outputs by type and order.
                // Other types are not checked here.
                if (t == typeof(ConstantBooleanIoElement) || t == typeof(ConstantNumericIoElement))
                {
                    if (alreadyMappedIos.Any(x => (x.Type == io.Type) && (x.Value == io.Value)))
                        continue;
                }
                else if (t == typeof(DigitalIoElement) || t == typeof(AnalogIoElement)
                    || t == typeof(DigitalDiagramOutput) || t == typeof(AnalogDiagramOutput))
                {
                    if (alreadyMappedIos.Any(x => x.Type == io.Type && x.IoElementIdentifier == io.IoElementIdentifier))
                        continue;
                }
                else if (t == typeof(ParameterBooleanIoElement) || t == typeof(ParameterNumericIoElement)
                    || t == typeof(ParameterBooleanDiagramOutput) || t == typeof(ParameterNumericDiagramOutput))
                {
                    if (alreadyMappedIos.Any(x => x.Type == io.Type && x.ParameterAddress == io.ParameterAddress))
                        continue;
                }
                else if (t == typeof(StateTransitionDiagramOutput) && alreadyMappedIos.Any(x => x.Type == io.Type && x.Order == io.Order))
                    continue;

                uint address = newAddress;
                DataSectionItem dataSectionItem = new DataSectionItem();
                // ProcessData gets the candidate by ref and may change it, and the IO is mapped to
                // whatever address it leaves. Only an unchanged address advances the counter and
                // joins the already-mapped list, so later IOs are deduplicated against it. A false
                // return adds nothing.
                if (dataSectionItem.ProcessData(io, ref address))
                {
                    dataSection.DataSectionItems.Add(dataSectionItem);
                    newMappings.Add(io, address);
                    if (address == newAddress)
                    {
                        newAddress++;
                        alreadyMappedIos.Add(io);
                    }
                }
            }
            // This hands the next free candidate back to Map.
            maxAddressValue = newAddress;

            return newMappings;
        }

        private uint CalculateSize(DataSection dataSection)
        {
            uint size = 0;

            dataSection.DataSectionItems.ForEach(x => size += x.Size);

            return size;
        }
    }
}
