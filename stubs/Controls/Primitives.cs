// Stand-in for the block extension handle and the value inverter of the editor's diagram controls
// (Dravevio.NextGenAP.Controls.Abstract.Primitives).
using System.Collections.Generic;

namespace Dravevio.NextGenAP.Controls.Abstract.Primitives
{
    public class ExtensionHandle
    {
        public List<AdditiveInputGroup> AdditiveInputGroups { get; set; } = new List<AdditiveInputGroup>();

        public int NextAdditiveInputGroup { get; set; }

        public int NextAdditiveInputInOnlyInputGroup { get; set; }

        public int DestinationIndexForNextAdditiveInputGroup { get; set; }

        public class AdditiveInputGroup
        {
            public List<AdditiveInput> Inputs { get; } = new List<AdditiveInput>();
        }

        public class AdditiveInput
        {
            public enum InputType
            {
                Digital,
                Analog
            }

            public string Name { get; set; }

            public InputType Type { get; set; }
        }
    }

    public class ValueInverter
    {
        private static readonly InverterItem[] Items =
        {
            new InverterItem(ValueInverterType.Normal),
            new InverterItem(ValueInverterType.Inverted)
        };

        public enum ValueInverterType
        {
            Normal = 0,
            Inverted = 1
        }

        public IEnumerable<InverterItem> InverterItems => Items;

        public InverterItem SelectedItem { get; set; } = Items[0];

        public class InverterItem
        {
            public InverterItem(ValueInverterType valueType)
            {
                ValueType = valueType;
            }

            public ValueInverterType ValueType { get; }
        }
    }
}
