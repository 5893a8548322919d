/*
 * Turns a parsed block-definition file into the WPF elements the editor works with: blocks, block
 * inputs, diagram outputs and a default sequence state. One of the three parse methods must run
 * first, because each creates a fresh BlockDefinitionParser and stores it in _parser, and every
 * Get method reads the block, pin and group tables from that parser. The Get methods build their
 * elements inside a synchronous Dispatcher.Invoke, so the returned lists are complete when they
 * return. Group tables from the file set each element's group name, the group's order and the
 * element's position within its group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
using Dravevio.NextGenAP.Controls.IOGroups;
using Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider;
using Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities;
using Dravevio.NextGenAP.Controls.Properties;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Group = Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities.Group;
using BooleanPlaceholder = Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders.DigitalInputPlaceholder;
using NumericPlaceholder = Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders.AnalogInputPlaceholder;

namespace Dravevio.NextGenAP.Controls.Io.ElementFactories
{
    public class BlockDefinitionFileBlockFactory
    {
        /// <summary>
        /// Replaced on every ParseBlockFile or ParseBlockFileVersion call, so the properties below
        /// and the Get methods always reflect the most recently parsed data; until the first parse
        /// it is null and reading any forwarding property throws a NullReferenceException.
        /// </summary>
        private BlockDefinitionParser _parser; 
        public uint BlockLibraryVersion => _parser.Version;
        /// <summary>
        /// Must be set before parsing, since it is copied into the parser when parsing starts;
        /// GetInputs and GetOutputs also read it again directly to decide whether to append the
        /// parameter elements.
        /// </summary>
        public uint ApEngineVersion { get; set; }
        public uint AvailableDriveMemorySize => _parser.MemSize;
        public uint BlockLimit => _parser.BlockLimit;
        public bool SequenceProgrammingSupported => _parser.SequenceProgrammingSupported;

        public byte[] ParseBlockFile(string filePath)
        {
            this._parser = new BlockDefinitionParser();
            _parser.ApEngineVersion = this.ApEngineVersion;
            // Returns whatever byte array the parser's ReadFile produces, unchanged.
            return this._parser.ReadFile(filePath);
        }

        public byte[] ParseBlockFile(byte[] data)
        {
            this._parser = new BlockDefinitionParser();
            _parser.ApEngineVersion = this.ApEngineVersion;
            // The stream wraps the caller's array and is disposed as soon as the parser has read
            // it.
            using (var stream = new MemoryStream(data))
                return this._parser.ReadStream(stream, false);
        }

        /// <summary>
        /// Reads the same way as the byte-array overload but passes true instead of false to
        /// ReadStream and discards the returned array, so only the parser's state, such as the
        /// version properties, is kept.
        /// </summary>
        public void ParseBlockFileVersion(byte[] data)
        {
            this._parser = new BlockDefinitionParser();
            _parser.ApEngineVersion = this.ApEngineVersion;
            using (var stream = new MemoryStream(data))
                this._parser.ReadStream(stream, true);
        }

        /// <summary>
        /// Builds one BlockElement per parsed boolean block followed by one per numeric block, so
        /// boolean blocks always come first in the returned list.
        /// </summary>
        public IEnumerable<BlockElement> GetBlocks(Dispatcher dispatcher)
        {
            if (this._parser == null)
                throw new Exception(Element_Dictionary.BlockFormat_ParserIsNotInitiated);

            // We create block elements in UI thread due to creation of text in block title
            var allBlocks = new List<BlockElement>();
            dispatcher.Invoke(() =>
            {
                // Either block table or its item list may be absent, and that category is then
                // skipped instead of failing.
                if (_parser.BooleanBlocks != null && _parser.BooleanBlocks.Items != null)
                    foreach (var block in _parser.BooleanBlocks.Items)
                    {
                        BlockElement blockElement = new BlockElement(BlockType.Boolean);
                        SetBlockParameters(blockElement, block, _parser.BlockGroups);
                        allBlocks.Add(blockElement);
                    }

                if (_parser.NumericBlocks != null && _parser.NumericBlocks.Items != null)
                    foreach (var block in _parser.NumericBlocks.Items)
                    {
                        BlockElement blockElement = new BlockElement(BlockType.Numeric);
                        SetBlockParameters(blockElement, block, _parser.BlockGroups);
                        allBlocks.Add(blockElement);
                    }

                // Runs after both loops so every block, whatever its type, can receive its group
                // ordering; it reads BlockGroups.Items, so BlockGroups itself must be present.
                SetBlockGroupOrder(allBlocks, _parser.BlockGroups);
            });

            return allBlocks;
        }

        /// <summary>
        /// GroupOrder is the zero-based index of the group whose text equals the block's GroupName;
        /// OrderInGroup is the block's position among the group's first NumOfIDs identifiers. If an
        /// identifier is listed in two groups, the later group's position wins, and only the first
        /// block with a given identifier is updated.
        /// </summary>
        private void SetBlockGroupOrder(IEnumerable<BlockElement> allBlocks, Groups groups)
        {
            if (groups.Items == null)
                return;
            for (var i = 0; i < groups.Items.Count; i++)
            {
                var group = groups.Items[i];
                foreach (var blockElement in allBlocks)
                {
                    if (blockElement.GroupName == group.TextData)
                        blockElement.GroupOrder = i;
                }
                for (var j = 0; j < group.NumOfIDs; j++)
                {
                    var inputId = group.IDdata[j];
                    var block = allBlocks.FirstOrDefault(x => x.BlockIdentifier == inputId);
                    if (block != null)
                        block.OrderInGroup = j;
                }
            }
        }

        /// <summary>
        /// Returns an empty list without touching the dispatcher when the file has no input table.
        /// </summary>
        public IEnumerable<BaseBlockIoElement> GetInputs(Dispatcher dispatcher)
        {
            if (this._parser == null)
                throw new Exception(Element_Dictionary.BlockFormat_ParserIsNotInitiated);

            //We create block elements in UI thread due to creation of text in block title
            List<BaseBlockIoElement> inputs = new List<BaseBlockIoElement>();
            if ((_parser.Inputs == null) || (_parser.Inputs.Items == null))
                return inputs;

            dispatcher.Invoke(() =>
            {
                foreach (var input in _parser.Inputs.Items)
                {
                    BaseBlockIoElement element;
                    // A pin text holds up to two labels separated by '|': "Start|Stop" gives
                    // "Start" and "Stop", while "Run" gives "Run" and a generated label such as
                    // "IO3" when two inputs have already been added. Text after a second '|' is
                    // ignored.
                    var splitted = input.PinElement.TextData.Split('|');
                    var textData = splitted.Length > 1 ? splitted[0] : input.PinElement.TextData;
                    var secondState = splitted.Length > 1 ? splitted[1] : "IO" + (inputs.Count + 1).ToString();
                    // Inverted pin types produce the same element classes as their plain
                    // counterparts; any other pin type aborts the whole call with a
                    // FileFormatException.
                    switch (input.PinElement.PinDataType)
                    {
                        case PinElement.PinType.Boolean:
                        case PinElement.PinType.InvertedBoolean:
                        {
                            var digitalInput = new DigitalIoElement(textData, secondState);
                            element = digitalInput;
                            break;
                        }
                        case PinElement.PinType.Numeric:
                        case PinElement.PinType.InvertedNumeric:
                        {
                            var analogInput = new AnalogIoElement(textData, secondState);
                            element = analogInput;
                            break;
                        }

                        default:
                            throw new FileFormatException(Element_Dictionary.BlockFormat_UnknownDataType);
                    }

                    // Only inverted boolean pins get their inverter preselected to the Inverted
                    // entry; if no such entry exists, FirstOrDefault leaves the selection null,
                    // and inverted numeric pins get no such step.
                    if (input.PinElement.PinDataType == PinElement.PinType.InvertedBoolean)
                    {
                        var booleanElement = element as BooleanIoElement;
                        if (booleanElement != null)
                        {
                            booleanElement.ValueInverter.SelectedItem = booleanElement.ValueInverter.InverterItems.FirstOrDefault(
                                x => x.ValueType == ValueInverter.ValueInverterType.Inverted);
                        }
                    }

                    element.IoElementIdentifier = input.Id;
                    element.ParameterAddress = input.PinAddress;
                    element.ParameterAddressType = (uint) input.PinAddressType;
                    // GetGroupBasedOnId iterates Items, so the group lookup runs only when the
                    // input group table has entries; without a match the element keeps its default
                    // group name.
                    if (_parser.InputGroups.Items != null && _parser.InputGroups.Items.Count > 0)
                    {
                        var groupName = GetGroupBasedOnId(input.Id, _parser.InputGroups);
                        if (!string.IsNullOrWhiteSpace(groupName))
                            element.GroupName = groupName;
                    }

                    inputs.Add(element);
                }

                // Two constant elements are appended after the file's inputs on every call, so the
                // list is never empty once an input table exists.
                inputs.Add(new ConstantNumericIoElement("SU_IN_16", Element_Dictionary.Keyword_BlockStatus));
                inputs.Add(new ConstantBooleanIoElement("SU_BOOL_1", Element_Dictionary.Param));

                // The two parameter elements are added only when the major part of the engine
                // version, as extracted by BinaryHelper.GetMajor, exceeds 1.
                if (BinaryHelper.GetMajor(ApEngineVersion) > 1)
                {
                    inputs.Add(new ParameterNumericIoElement(Element_Dictionary.Status, Element_Dictionary.Keyword_BlockStatus));
                    inputs.Add(new ParameterBooleanIoElement("SU_BOOL_PARAM", Element_Dictionary.Param));
                }

                // Runs last so the appended constant and parameter elements are included when
                // group names are matched.
                this.SetGroupOrderToElements(inputs, _parser.InputGroups);
            });

            return inputs;
        }

        /// <summary>
        /// Works like SetBlockGroupOrder but matches IoElementIdentifier, and GroupOrder is
        /// one-based, so the first file group gets 1 and order 0 remains free.
        /// </summary>
        private void SetGroupOrderToElements(IEnumerable<BaseIoElement> elements, Groups groups)
        {
            if (groups.Items == null)
                return;
            for (var i = 0; i < groups.Items.Count; i++)
            {
                var group = groups.Items[i];
                foreach (var ioElement in elements)
                {
                    if (ioElement.GroupName == group.TextData)
                        ioElement.GroupOrder = i + 1; // 0 order means first one is data group and not a fb group
                }

                for (var j = 0; j < group.NumOfIDs; j++)
                {
                    var inputId = group.IDdata[j];
                    var input = elements.FirstOrDefault(x => x.IoElementIdentifier == inputId);
                    if (input != null)
                        input.OrderInGroup = j;
                }
            }
        }

        /// <summary>
        /// Mirrors GetInputs for outputs, also copying the pin's initial value, but no constant
        /// elements are appended and inverted boolean outputs get no inverter preset.
        /// </summary>
        public IEnumerable<BaseDiagramOutputElement> GetOutputs(Dispatcher dispatcher)
        {
            if (this._parser == null)
                throw new Exception(Element_Dictionary.BlockFormat_ParserIsNotInitiated);

            //We create block elements in UI thread due to creation of text in block title
            List<BaseDiagramOutputElement> outputs = new List<BaseDiagramOutputElement>();
            if ((_parser.Outputs == null) || (_parser.Outputs.Items == null))
                return outputs;

            dispatcher.Invoke(() =>
            {
                foreach (var output in _parser.Outputs.Items)
                {
                    BaseDiagramOutputElement element;
                    var splitted = output.PinElement.TextData.Split('|');
                    var textData = splitted.Length > 1 ? splitted[0] : output.PinElement.TextData;
                    // Generated labels count from the outputs already added in this call, so they
                    // restart at "IO1" independently of the input numbering.
                    var secondState = splitted.Length > 1 ? splitted[1] : "IO" + (outputs.Count + 1).ToString();
                    switch (output.PinElement.PinDataType)
                    {
                        case PinElement.PinType.Boolean:
                        case PinElement.PinType.InvertedBoolean:
                        {
                            element = new DigitalDiagramOutput(textData, secondState);
                            break;
                        }

                        case PinElement.PinType.Numeric:
                        case PinElement.PinType.InvertedNumeric:
                        {
                            element = new AnalogDiagramOutput(textData, secondState);
                            break;
                        }

                        default:
                            throw new FileFormatException(Element_Dictionary.BlockFormat_UnknownDataType);
                    }

                    element.IoElementIdentifier = output.Id;
                    element.ParameterAddress = output.PinAddress;
                    element.ParameterAddressType = (uint) output.PinAddressType;
                    element.PinInitValue = output.PinInitValue;
                    if (_parser.OutputGroups.Items != null && _parser.OutputGroups.Items.Count > 0)
                    {
                        var groupName = GetGroupBasedOnId(output.Id, _parser.OutputGroups);
                        if (!string.IsNullOrWhiteSpace(groupName))
                            element.GroupName = groupName;
                    }

                    outputs.Add(element);
                }

                // Same engine version gate as in GetInputs; with a major version of 1 or lower,
                // only the file's outputs are returned.
                if (BinaryHelper.GetMajor(ApEngineVersion) > 1)
                {
                    outputs.Add(new ParameterNumericDiagramOutput(Element_Dictionary.Status, Element_Dictionary.Keyword_BlockStatus));
                    outputs.Add(new ParameterBooleanDiagramOutput(Element_Dictionary.Status, Element_Dictionary.Param));
                }

                SetGroupOrderToElements(outputs, _parser.OutputGroups);
            });

            return outputs;
        }

        /// <summary>
        /// Does not read the parser, so it works before any parse and always returns exactly one
        /// state with order 1.
        /// </summary>
        public IEnumerable<SequenceStateElement> GetStates(Dispatcher dispatcher)
        {
            List<SequenceStateElement> states = new List<SequenceStateElement>();
            dispatcher.Invoke(() =>
            {
                var state = new SequenceStateElement
                {
                    DisplayName = Element_Dictionary.State_25,
                    Order = 1,
                    OrderInGroup = 1
                };
                // Queues fresh measure, arrange and render passes for the new state control.
                state.InvalidateMeasure();
                state.InvalidateArrange();
                state.InvalidateVisual();
                states.Add(state);
            });
            return states;
        }

        /// <summary>
        /// Always returns a new empty list; the dispatcher is not used.
        /// </summary>
        public IEnumerable<StateTransitionDiagramOutput> GetStateTransitions(Dispatcher dispatcher)
        {
            return new List<StateTransitionDiagramOutput>();
        }

        /// <summary>
        /// The block identifier drives both the group lookup here and the later ordering in
        /// SetBlockGroupOrder.
        /// </summary>
        private void SetBlockParameters(BlockElement blockElement, Block block, Groups groups)
        {
            blockElement.BlockIdentifier = block.BlockIdentifier;
            // Display name gets a suffix, so a block named "AND" is listed as "AND Block", while
            // ShortName keeps the bare name.
            blockElement.DisplayName = block.BlockNameText + " Block";
            //Text shown on top of block - in Page Editor
            blockElement.ShortName = block.BlockNameText;
            if (groups.Items != null && groups.Items.Count > 0)
            {
                var groupName = GetGroupBasedOnId(block.BlockIdentifier, groups);
                //User text shown on bottom of block - in Page Editor
                if (!string.IsNullOrWhiteSpace(groupName))
                    blockElement.GroupName = groupName;
            }

            // Blocks with no input pin groups get no placeholders and keep their extension handle
            // untouched.
            if (block.NumberOfInputPinGroups <= 0)
                return;

            // Must run before CreateInputPlaceholdersAdditiveGroups, which indexes into the
            // placeholders created here.
            AddInputPlaceholders(blockElement, block);
            blockElement.ExtensionHandle.AdditiveInputGroups = SetAdditiveInputGroups(block.InputPinGroups);
            // Both "next" indices start at 0 so the first extension uses the first additive group.
            blockElement.ExtensionHandle.NextAdditiveInputGroup = 0;
            blockElement.ExtensionHandle.NextAdditiveInputInOnlyInputGroup = 0;
            if (blockElement.ExtensionHandle.AdditiveInputGroups.Count > 0)
            {
                // Example: pin groups Fixed(2), Hidden(1), Additive(3) give 2, the count of fixed
                // pins before the first additive group.
                blockElement.ExtensionHandle.DestinationIndexForNextAdditiveInputGroup = GetStaticInputs(block.InputPinGroups);
            }

            CreateInputPlaceholdersAdditiveGroups(blockElement.InputPlaceholders, block.InputPinGroups);
        }

        /// <summary>
        /// Returns the text of the first group, in file order, whose ID list contains the id, or
        /// null when none does; callers ignore blank results.
        /// </summary>
        private string GetGroupBasedOnId(uint id, Groups groups)
        {
            foreach (var group in groups.Items)
            {
                if (group.IDdata.Any(x => x.Equals(id)))
                {
                    return group.TextData;
                }
            }

            return null;
        }

        /// <summary>
        /// Only Fixed groups are counted, Hidden groups are skipped, and counting stops at the
        /// first Additive group; with no additive group, it returns the total of all fixed pins.
        /// </summary>
        private int GetStaticInputs(List<PinGroup> inputPinGroups)
        {
            int staticInputs = 0;
            foreach (var inputPinGroup in inputPinGroups)
            {
                if (inputPinGroup.Type == PinGroup.PinGroupType.Fixed)
                {
                    staticInputs += inputPinGroup.NPins;
                }
                else if (inputPinGroup.Type == PinGroup.PinGroupType.Additive)
                {
                    return staticInputs;
                }
            }

            return staticInputs;
        }

        /// <summary>
        /// Sets IO Groups to BlockIoPlaceholders based on text data from PinGroups
        /// </summary>
        /// <param name="placeholders">placeholders which have additional input groups</param>
        /// <param name="groups">additional input pin groups read from the file</param>
        private void CreateInputPlaceholdersAdditiveGroups(IList<BlockIoPlaceholder> placeholders, List<PinGroup> groups)
        {
            // Walks the pins of every group in file order, additive ones included, and names
            // placeholders by position. Example: Fixed(A,B), Additive(C,D), Fixed(E) yields three
            // placeholders; A and B name the first two, C names the third and brings the counter
            // to 3, and because the last group is fixed the third is renamed E.
            var counter = 0;
            foreach (var group in groups)
            {
                foreach (var input in group.Pins)
                {
                    placeholders[counter].IoGroup.IoGroupName = input.TextData;

                    counter++;
                    if (counter >= placeholders.Count)
                    {
                        // Once every placeholder has been named, a trailing fixed group's last pin
                        // overrides the last placeholder, so the final fixed pin keeps its own
                        // name rather than an additive pin's.
                        if (groups.Last().Type == PinGroup.PinGroupType.Fixed)
                        {
                            placeholders.Last().IoGroup.IoGroupName = groups.Last().Pins.Last().TextData;
                        }

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Creates one AdditiveInputGroup per Additive pin group, in file order; pins of any other
        /// data type stay at the InputType default.
        /// </summary>
        private List<ExtensionHandle.AdditiveInputGroup> SetAdditiveInputGroups(IEnumerable<PinGroup> pinGroups)
        {
            var additiveInputGroups = new List<ExtensionHandle.AdditiveInputGroup>();
            foreach (var pinGroup in pinGroups)
            {
                if (pinGroup.Type == PinGroup.PinGroupType.Additive)
                {
                    var additiveInputGroup = new ExtensionHandle.AdditiveInputGroup();
                    foreach (var pinElement in pinGroup.Pins)
                    {
                        var additiveInput = new ExtensionHandle.AdditiveInput();
                        additiveInput.Name = pinElement.TextData;
                        if (pinElement.PinDataType == PinElement.PinType.Boolean
                            || pinElement.PinDataType == PinElement.PinType.InvertedBoolean)
                        {
                            additiveInput.Type = ExtensionHandle.AdditiveInput.InputType.Digital;
                        }
                        else if (pinElement.PinDataType == PinElement.PinType.Numeric
                                 || pinElement.PinDataType == PinElement.PinType.InvertedNumeric)
                        {
                            additiveInput.Type = ExtensionHandle.AdditiveInput.InputType.Analog;
                        }

                        additiveInputGroup.Inputs.Add(additiveInput);
                    }

                    additiveInputGroups.Add(additiveInputGroup);
                }
            }

            return additiveInputGroups;
        }

        private void AddInputPlaceholders(BlockElement blockElement, Block block)
        {
            // Fixed pins count toward both bounds, additive pins only toward the maximum, and
            // hidden pins toward neither, even though they still get placeholders.
            int minVisible = 0;
            int maxVisible = 0;
            foreach (var pinGroup in block.InputPinGroups)
            {
                if (pinGroup.Type == PinGroup.PinGroupType.Fixed)
                {
                    // Each value is truncated to ushort before being added.
                    minVisible += (ushort) pinGroup.NPins;
                    maxVisible += (ushort) pinGroup.NPins;
                    // Pin data types other than the four handled ones create no placeholder, so
                    // the placeholder count can fall below minVisible.
                    foreach (var pinElement in pinGroup.Pins)
                    {
                        switch (pinElement.PinDataType)
                        {
                            case PinElement.PinType.Boolean:
                            case PinElement.PinType.InvertedBoolean:
                                blockElement.InputPlaceholders.Add(new BooleanPlaceholder());
                                break;
                            case PinElement.PinType.Numeric:
                            case PinElement.PinType.InvertedNumeric:
                                blockElement.InputPlaceholders.Add(new NumericPlaceholder());
                                break;
                        }
                    }
                }
                else if (pinGroup.Type == PinGroup.PinGroupType.Additive)
                {
                    maxVisible += (ushort) pinGroup.NPins;
                }
                else if (pinGroup.Type == PinGroup.PinGroupType.Hidden)
                {
                    // Hidden pins are not visible, just placeholders
                    foreach (var pinElement in pinGroup.Pins)
                    {
                        switch (pinElement.PinDataType)
                        {
                            case PinElement.PinType.Boolean:
                            case PinElement.PinType.InvertedBoolean:
                                // Hidden pins are marked by giving their placeholder a
                                // HistoryIoGroup instead of the default group.
                                blockElement.InputPlaceholders.Add(new BooleanPlaceholder
                                    {IoGroup = new HistoryIoGroup()});
                                break;
                            case PinElement.PinType.Numeric:
                            case PinElement.PinType.InvertedNumeric:
                                blockElement.InputPlaceholders.Add(new NumericPlaceholder
                                    {IoGroup = new HistoryIoGroup()});
                                break;
                        }
                    }
                }
            }

            // Example: Fixed(2) plus Additive(3) gives min 2 and max 5, so the block becomes
            // extendable with bounds 2 and 5; a block with only fixed pins keeps its default
            // bounds and is not flagged.
            if (minVisible != maxVisible)
            {
                blockElement.IsExtendable = true;

                //Part of the blocks (BTSI, BTSO, LOOP, etc.) can be extended, but do not have extension
                //in a way when more inputs can be added via label in upper left corner. Those blocks
                //have normal pins in CodeFirst, so we can deduce if block is extendable by
                //comparing min and max visible input count
                blockElement.MinVisibleInputCount = Math.Min(minVisible, maxVisible);
                blockElement.MaxVisibleInputCount = Math.Max(minVisible, maxVisible);
            }
        }
    }
}
