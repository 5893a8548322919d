/*
 * Converts an IO state's text into a scaled integer constant plus a display format that records
 * how many decimal digits were folded into it. It writes this as four value bytes followed by two
 * 16-bit fields. ProcessData picks a number and passes it to SetValue, which fills Value and
 * DisplayFormat. WriteToFile and Parse use one field order, in which the two 16-bit fields trade
 * places on big-endian hosts.
 */
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
using System;
using System.Globalization;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection.DataItems
{
    public partial class Constant : IDataItem
    {
        public byte[] Value { get; internal set; }
        public ushort DisplayFormat { get; internal set; }
        public ushort Padding { get; internal set; }

        public void ProcessData(IoState input)
        {
            double value = 0.0;
            bool boolOutput = false;

            // Numeric text wins; otherwise "true" or "false" becomes 1 or 0, and any other text,
            // empty included, falls to 0.0 because the failed parse leaves value at zero.
            if (double.TryParse(input.Value, NumberStyles.Float, CultureInfo.CurrentUICulture, out value))
            {
                SetValue(value);
            }
            else if (bool.TryParse(input.Value, out boolOutput))
            {
                SetValue(boolOutput ? 1 : 0);
            }
            else
            {
                SetValue(value);
            }

            Padding = 0;
        }

        public void WriteToFile(BinaryWriter writer)
        {
            writer.Write(Value, 0, 4);

            if (BitConverter.IsLittleEndian)
            {
                writer.Write(DisplayFormat);
                writer.Write(Padding);
            }
            else
            {
                writer.Write(Padding);
                writer.Write(DisplayFormat);
            }
        }

        /// <summary>
        /// Example: 12.50 formats as "12.5", giving one fractional digit and the integer 125. Value
        /// becomes 125's four bytes in host order, and DisplayFormat becomes 256 (precision 1 in
        /// the high byte); 100 stays 100 with precision 0.
        /// </summary>
        private void SetValue(double db)
        {
            string separator = CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator;
            string strVal = db.ToString("R", CultureInfo.CurrentUICulture);
            // Trimming only when a separator is present keeps the zeros of whole numbers such as
            // 100.
            if (strVal.Contains(separator)) strVal = strVal.TrimEnd(new char[1] { '0' });

            int dotIndex = strVal.IndexOf(separator, StringComparison.CurrentCulture);
            int floatingPointSize = 0;
            if (dotIndex > 0)
            {
                floatingPointSize = strVal.Length - (dotIndex + 1);
            }

            strVal = strVal.Replace(separator, string.Empty);

            int intValue;
            // Throws when the digits, with the separator removed, don't fit in an int.
            if (!int.TryParse(strVal, NumberStyles.Float, CultureInfo.CurrentUICulture, out intValue))
            {
                throw new OverflowException("The constant value is out of range.");
            }

            Value = BitConverter.GetBytes(intValue);

            byte precission;
            if (!byte.TryParse(floatingPointSize.ToString(CultureInfo.CurrentUICulture), NumberStyles.Integer, CultureInfo.CurrentUICulture, out precission))
            {
                throw new OverflowException("The constant precision is out of range.");
            }

            DisplayFormat = (ushort)(precission << 8 | 0);
        }

        public uint CalculateSize()
        {
            return (uint)(BinaryHelper.GetNumberOf32BitBlocks(Value) + BinaryHelper.GetNumberOf32BitBlocks(DisplayFormat) + BinaryHelper.GetNumberOf32BitBlocks(Padding));
        }

        public void Parse(BinaryReader reader)
        {
            Value = reader.ReadBytes(4);

            if (BitConverter.IsLittleEndian)
            {
                DisplayFormat = reader.ReadUInt16();
                Padding = reader.ReadUInt16();
            }
            else
            {
                Padding = reader.ReadUInt16();
                DisplayFormat = reader.ReadUInt16();
            }
        }
    }
}
