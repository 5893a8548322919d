/*
 * Maps a block container read from a program binary onto a UI block element. It copies position
 * and execution id, sizes the input list, and then fills each input placeholder with an IO
 * element. Those elements are built from templates and from the data and comment sections passed
 * in through Properties. Inputs fed by another block's output get a fresh element of the
 * placeholder's type. Parameter inputs reuse a template with a matching identifier or clone a
 * generic parameter template addressed from the data section. Constant inputs clone a constant
 * template and decode the stored value, and the element is measured both before and after the
 * inputs are filled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows;
using Dravevio.NextGenAP.Core.Converters;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities;
using Dravevio.NextGenAP.Controls.IOGroups;
using ProgramSection = Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using DataSection = Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection;
using CommentSection = Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.BinaryToUi
{
    /// <summary>
    /// Exported through MEF under the mapping-resolver contract, so importers of that interface can
    /// discover this converter for block container to BlockElement conversion.
    /// </summary>
    [Export(typeof(IMappingResolver<ProgramSection.BlockContainer, BlockElement>))]
    public class BlockContainerToBaseBlockElementConverter : MappingResolver<ProgramSection.BlockContainer, BlockElement>
    {
        /// <summary>
        /// Mutates the passed-in element, so targetInstance must already exist; Properties must
        /// hold the template, data section and comment section keys, since the dictionary indexer
        /// throws on a missing key.
        /// </summary>
        public override void Map(ProgramSection.BlockContainer sourceInstance, ref BlockElement targetInstance)
        {
            targetInstance.X = sourceInstance.CoordX;
            targetInstance.Y = sourceInstance.CoordY;
            targetInstance.ExecutionId = sourceInstance.ExecutionId;

            // Never shrinks below the element's minimum: with a minimum of 2, three source inputs
            // give 3 placeholders, while one source input still gives 2, and the extra placeholder
            // stays unfilled.
            var minInputCount = Math.Max(targetInstance.MinVisibleInputCount, sourceInstance.InputItems.Count);
            targetInstance.SetInputCount(minInputCount, false);
            // Measures with unbounded space so the layout reflects the new input count before any
            // IO elements are placed.
            targetInstance.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            // If the templates entry is null or not a sequence of block IO elements, the mapping
            // stops here, leaving only position, id and input count set.
            var inputIoElementTemplates = ((Dictionary<string, object>)Properties)[BlockFactoryConstants.InputIoElementTemplatesName] as IEnumerable<BaseBlockIoElement>;

            if (inputIoElementTemplates == null)
            {
                return;
            }

            // Unlike the templates, a missing data section is an error, because parameter and
            // constant inputs are resolved through it.
            var dataSection = ((Dictionary<string, object>)Properties)[Constants.DataSectionName] as DataSection.DataSection;
            if (dataSection == null)
            {
                throw new Exception("Data section not found");
            }

            // The comment section may be null; it is handed to the naming step as is.
            var commentSection = ((Dictionary<string, object>)Properties)[Constants.CommentSectionName] as CommentSection.CommentSection;

            foreach (ProgramSection.InputItem inputItem in sourceInstance.InputItems)
            {
                // The item's position selects the placeholder at the same index; the count set
                // earlier guarantees a placeholder exists for every source input.
                var index = sourceInstance.InputItems.IndexOf(inputItem);
                var uiInputPlaceholder = targetInstance.InputPlaceholders[index];

                if (inputItem.Connection == ConnectionType.OutputOfBlock)
                {
                    // Builds a default instance of the placeholder's declared IO element type
                    // through its parameterless constructor.
                    uiInputPlaceholder.SetIoElement(Activator.CreateInstance(uiInputPlaceholder.IoElementType) as BaseBlockIoElement);
                }

                // All three parameter connection kinds follow the same path.
                if (inputItem.Connection == ConnectionType.Parameter
                    || inputItem.Connection == ConnectionType.ParameterBitPointer
                    || inputItem.Connection == ConnectionType.ParameterPointer)
                {
                    // A template matches only if its identifier equals the item's id and its type
                    // strictly derives from the placeholder type, because IsSubclassOf is false
                    // for the type itself.
                    var matchingIoElement = inputIoElementTemplates.FirstOrDefault(x => x.IoElementIdentifier == inputItem.IdOrValueOrAddr && x.GetType().IsSubclassOf(uiInputPlaceholder.IoElementType));
                    if (matchingIoElement != null)
                    {
                        // Deep copying keeps each placeholder from sharing the template instance.
                        var ioElement = matchingIoElement.DeepCopy() as BaseBlockIoElement;
                        uiInputPlaceholder.SetIoElement(ioElement);
                        ApplyInverter(inputItem, ioElement);
                        NetwayGeneration.NameBehavior.SetIoNameOnLoad(ioElement, commentSection, targetInstance, sourceInstance.ExecutionId);
                    }
                    else
                    {
                        // The fallback picks the generic parameter template by value kind, and
                        // plain and inverted inputs share the same template.
                        BaseBlockIoElement templateIoElement = null;
                        if (inputItem.Type == ProgramSection.InputItem.InputType.Boolean
                            || inputItem.Type == ProgramSection.InputItem.InputType.InvertedBoolean)
                        {
                            templateIoElement = inputIoElementTemplates.FirstOrDefault(x => x.GetType() == typeof(ParameterBooleanIoElement));
                        }
                        else if (inputItem.Type == ProgramSection.InputItem.InputType.Numeric
                                 || inputItem.Type == ProgramSection.InputItem.InputType.InvertedNumeric)
                        {
                            templateIoElement = inputIoElementTemplates.FirstOrDefault(x => x.GetType() == typeof(ParameterNumericIoElement));
                        }

                        if (templateIoElement == null)
                        {
                            throw new Exception("No IO element found");
                        }

                        var ioElement = templateIoElement.DeepCopy() as BaseBlockIoElement;
                        if (ioElement == null)
                        {
                            throw new Exception("No IO element found");
                        }

                        // The item's id must resolve to a data section entry whose item is a
                        // Parameter; every failure in this chain throws the same message.
                        var dataSectionItem = dataSection.DataSectionItems.FirstOrDefault(x => x.Id == inputItem.IdOrValueOrAddr);
                        if (dataSectionItem == null)
                        {
                            throw new Exception("No IO element found");
                        }

                        var parameter = dataSectionItem.DataItem as DataSection.DataItems.Parameter;
                        if (parameter == null)
                        {
                            throw new Exception("No IO element found");
                        }

                        // The address comes from the parameter, the address type from the data
                        // section entry, and the formatted address doubles as the short name.
                        ioElement.ParameterAddress = parameter.ParGroupIdxBit;
                        ioElement.ParameterAddressType = (ushort)dataSectionItem.Type;
                        ioElement.FormattedParameterAddress = ioElement.GetFormattedParameterAddress();
                        ioElement.ShortName = ioElement.FormattedParameterAddress;

                        // The element is attached before the inverter and the load-time name are
                        // applied to it.
                        uiInputPlaceholder.SetIoElement(ioElement);
                        ApplyInverter(inputItem, ioElement);
                        NetwayGeneration.NameBehavior.SetIoNameOnLoad(ioElement, commentSection, targetInstance, sourceInstance.ExecutionId);
                    }
                }
                else if (inputItem.Connection == ConnectionType.Constant)
                {
                    // Constants choose their template by value kind, as the parameter fallback
                    // does, but use the constant element types.
                    BaseBlockIoElement templateIoElement = null;
                    if (inputItem.Type == ProgramSection.InputItem.InputType.Boolean
                        || inputItem.Type == ProgramSection.InputItem.InputType.InvertedBoolean)
                    {
                        templateIoElement = inputIoElementTemplates.FirstOrDefault(x => x.GetType() == typeof(ConstantBooleanIoElement));
                    }
                    else if (inputItem.Type == ProgramSection.InputItem.InputType.Numeric
                             || inputItem.Type == ProgramSection.InputItem.InputType.InvertedNumeric)
                    {
                        templateIoElement = inputIoElementTemplates.FirstOrDefault(x => x.GetType() == typeof(ConstantNumericIoElement));
                    }

                    if (templateIoElement == null)
                    {
                        throw new Exception("No IO element found");
                    }

                    var ioElement = templateIoElement.DeepCopy() as BaseBlockIoElement;

                    var dataSectionItem = dataSection.DataSectionItems.FirstOrDefault(x => x.Id == inputItem.IdOrValueOrAddr);
                    if (dataSectionItem == null)
                    {
                        throw new Exception("No IO element found");
                    }

                    if (!(dataSectionItem.DataItem is DataSection.DataItems.Constant))
                    {
                        throw new Exception("No IO element found");
                    }

                    // The stored raw value is decoded into a double using the display format's
                    // decimal count.
                    ioElement.SetValue(GetValueFromBinary((DataSection.DataItems.Constant)dataSectionItem.DataItem));

                    uiInputPlaceholder.SetIoElement(ioElement);
                    ApplyInverter(inputItem, ioElement);
                    NetwayGeneration.NameBehavior.SetIoNameOnLoad(ioElement, commentSection, targetInstance, sourceInstance.ExecutionId);
                }

                // This check is independent of the branches above, and it only assigns a history
                // IO group, setting no IO element.
                if (inputItem.Connection == ConnectionType.History)
                {
                    uiInputPlaceholder.IoGroup = new HistoryIoGroup();
                }
            }

            // Measures again so the size accounts for the IO elements just attached.
            targetInstance.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
        }

        /// <summary>
        /// Reads the first four bytes as an Int32 in machine byte order, then places a decimal
        /// separator that many digits from the right: 1234 with 2 decimals becomes "12.34", so
        /// 12.34.
        /// </summary>
        private double GetValueFromBinary(DataSection.DataItems.Constant constant)
        {
            var decimals = constant.DisplayFormat >> 8;  // number of decimals, upper byte

            var integerValue = BitConverter.ToInt32((byte[])constant.Value, 0);
            // The current UI culture is used both to format and to parse, so the inserted
            // separator is the one the parser expects.
            string stringValue = integerValue.ToString(CultureInfo.CurrentUICulture);

            if (decimals > 0)
            {
                // A leading minus is not a digit, so it is excluded from the count. For -5 with 2
                // decimals, the length is 2, minus 2 gives 0, and minus 1 more gives -1.
                var insertPosition = stringValue.Length - decimals;

                if (stringValue.StartsWith("-"))
                {
                    insertPosition--;
                }

                // Zero-pads after any sign until at least one integer digit remains: "-5" becomes
                // "-05" and then "-005", or "5" becomes "05" and then "005".
                while (insertPosition < 1)
                {
                    if (stringValue.StartsWith("-"))
                    {
                        stringValue = stringValue.Substring(0, 1) + "0" + stringValue.Substring(1, stringValue.Length - 1);
                    }
                    else
                    {
                        stringValue = "0" + stringValue;
                    }

                    insertPosition++;
                }

                var numberDecimalSeparator = CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator;

                if (stringValue.StartsWith("-"))
                {
                    // Shifts past the sign, so "-005" becomes "-0.05" and "005" becomes "0.05".
                    stringValue = stringValue.Insert(insertPosition + 1, numberDecimalSeparator);
                }
                else
                {
                    stringValue = stringValue.Insert(insertPosition, numberDecimalSeparator);
                }
            }

            // Float allows a sign, a decimal point and an exponent but no group separators; a
            // failed parse throws.
            if (double.TryParse(stringValue, NumberStyles.Float, CultureInfo.CurrentUICulture, out double parsed))
            {
                return parsed;
            }

            throw new Exception("Constant value conversion error.");
        }

        /// <summary>
        /// Only InvertedBoolean inputs select the inverted entry, so InvertedNumeric leaves the
        /// inverter unchanged. The casts require a BooleanIoElement whose ValueInverter is a
        /// ValueInverter, and First throws if no inverted entry exists.
        /// </summary>
        private static void ApplyInverter(object inputItem, object ioElement)
        {
            if (((ProgramSection.InputItem)inputItem).Type == ProgramSection.InputItem.InputType.InvertedBoolean)
            {
                ((ValueInverter)((BooleanIoElement)ioElement).ValueInverter).SelectedItem = ((ValueInverter)((BooleanIoElement)ioElement).ValueInverter).InverterItems.First(x => x.ValueType == ValueInverter.ValueInverterType.Inverted);
            }
        }
    }
}
