/*
 * Carries one I/O element's data as settable properties: names, type, value, inverter setting,
 * label text, position, and numeric identifier, address and order fields. It points to its diagram
 * placeholder through DiagramPlaceholderState, while IoPlaceholderState points back through
 * IoElementState.
 */
namespace Dravevio.NextGenAP.Controls.Io.StateProvider.Entities
{
    public class IoState
    {
        public string DisplayName { get; set; }
        public string Id { get; set; }
        public string ShortName { get; set; }
        public string Type { get; set; }
        public IoPlaceholderState DiagramPlaceholderState { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Stored as a plain int, and nothing here limits its range.
        /// </summary>
        public int ValueInverterType { get; set; }

        public bool HasLabel { get; set; }
        public string LabelHeader { get; set; }
        public string LabelContent { get; set; }
        public double X { get; set; }
        public double Y { get; set; }

        public uint IoElementIdentifier { get; set; }
        public uint ParameterAddress { get; set; }
        public uint ParameterAddressType { get; set; }
        /// <summary>
        /// Kept as a separate string next to ParameterAddress, and nothing here derives one from
        /// the other.
        /// </summary>
        public string FormattedParameterAddress { get; set; }
        public uint PinInitValue { get; set; }
        public uint Order { get; set; }
    }
}
