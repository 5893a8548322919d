// Stand-in for the base classes of the editor's diagram controls (Dravevio.NextGenAP.Controls.Abstract).
// Plain classes: they hold what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Core.Models.Pathfinding;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    public abstract class BaseElement
    {
        public Guid Id { get; private set; } = Guid.NewGuid();

        public double X { get; set; }

        public double Y { get; set; }

        public void SetId(Guid id)
        {
            Id = id;
        }

        protected BaseElement CopyWithNewId()
        {
            var copy = (BaseElement)MemberwiseClone();
            copy.Id = Guid.NewGuid();
            return copy;
        }
    }

    public abstract class BaseIoElement : BaseElement
    {
        private object _value;

        protected BaseIoElement()
        {
        }

        protected BaseIoElement(string displayName, string shortName)
        {
            DisplayName = displayName;
            ShortName = shortName;
        }

        public string DisplayName { get; set; }
        public string ShortName { get; set; }
        public uint IoElementIdentifier { get; set; }
        public uint ParameterAddressType { get; set; }
        public uint ParameterAddress { get; set; }
        public string FormattedParameterAddress { get; set; }
        public uint PinInitValue { get; set; }
        public int Order { get; set; }
        public bool HasLabel { get; set; }
        public bool IsLabelVisible { get; set; }
        public string LabelHeader { get; set; }
        public string LabelContent { get; set; }
        public string GroupName { get; set; }
        public int GroupOrder { get; set; }
        public int OrderInGroup { get; set; }

        public object GetValue()
        {
            return _value;
        }

        public string GetStringValue()
        {
            return Convert.ToString(_value, CultureInfo.CurrentUICulture);
        }

        public void SetValue(object value)
        {
            _value = value;
        }

        public virtual object DeepCopy()
        {
            return CopyWithNewId();
        }

        /// <summary>
        /// Group and index for a parameter address (type 1), the hexadecimal address for a pointer (types 2 and 3).
        /// </summary>
        public string GetFormattedParameterAddress()
        {
            return ParameterAddressType == 1
                ? string.Format(CultureInfo.InvariantCulture, "{0}.{1}", ParameterAddress >> 16, ParameterAddress & 0xFFFF)
                : string.Format(CultureInfo.InvariantCulture, "0x{0:X8}", ParameterAddress);
        }
    }

    public abstract class BaseBlockIoElement : BaseIoElement
    {
        protected BaseBlockIoElement()
        {
        }

        protected BaseBlockIoElement(string displayName, string shortName) : base(displayName, shortName)
        {
        }

        public BlockIoPlaceholder DiagramOutputPlaceholder { get; set; }

        /// <summary>
        /// An input on its own on the canvas has no diagram output.
        /// </summary>
        public void ConvertsToStandAloneInput()
        {
            DiagramOutputPlaceholder = null;
        }

        public override object DeepCopy()
        {
            var copy = (BaseBlockIoElement)base.DeepCopy();
            copy.DiagramOutputPlaceholder = DiagramOutputPlaceholder?.CopyFor(null);
            if (copy.DiagramOutputPlaceholder != null)
                copy.DiagramOutputPlaceholder.ParentIoElement = copy;
            return copy;
        }
    }

    public abstract class BaseDiagramOutputElement : BaseIoElement
    {
        protected BaseDiagramOutputElement()
        {
        }

        protected BaseDiagramOutputElement(string displayName, string shortName) : base(displayName, shortName)
        {
        }

        /// <summary>
        /// Redraws the address; nothing is drawn here.
        /// </summary>
        public void UpdateAddressViewer()
        {
        }
    }

    public abstract class BaseConnectionElement
    {
        public enum CrossingStatus
        {
            None,
            Horizontal,
            Vertical
        }

        protected BaseConnectionElement(BaseElement outputElement, BaseElement inputElement)
        {
            OutputElement = outputElement;
            InputElement = inputElement;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public BaseElement OutputElement { get; }

        public BaseElement InputElement { get; }

        public Path Path { get; set; }

        public Dictionary<Point, CrossingStatus> CrossingInfos { get; } = new Dictionary<Point, CrossingStatus>();
    }
}
