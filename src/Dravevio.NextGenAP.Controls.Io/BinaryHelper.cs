using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dravevio.NextGenAP.Controls.Io
{
    /// <summary>
    /// Helps to Manipulate binary data.
    /// </summary>
    public static class BinaryHelper
    {
        #region UInt Methods

        /// <summary>
        /// Always 4, because BitConverter returns one byte per byte of a uint, whatever the value.
        /// </summary>
        public static uint GetLength(uint value)
        {
            return (uint)BitConverter.GetBytes(value).Length;
        }

        /// <summary>
        /// The result is fractional when the length is not a multiple of 4: 6 bytes give 1.5. A
        /// null array throws.
        /// </summary>
        public static float GetNumberOf32BitBlocks(byte[] value)
        {
            var size = value.Length;

            return size / 4.0F;
        }

        /// <summary>
        /// Always 1.0, since a uint is always 4 bytes.
        /// </summary>
        public static float GetNumberOf32BitBlocks(this uint value)
        {
            var uintLength = GetLength(value);
            return (uintLength / 4.0F);
        }

        /// <summary>
        /// Converts a count of 32-bit blocks to bytes: 3 blocks give 12.0.
        /// </summary>
        public static float Get32BitBlocksInBytes(uint length32BitBlocks)
        {
            return length32BitBlocks * 4.0F;
        }

        #endregion

        #region UShort Methods

        /// <summary>
        /// Always 2 for a ushort.
        /// </summary>
        private static uint GetLength(ushort value)
        {
            return (uint)BitConverter.GetBytes(value).Length;
        }

        public static float Get32BitBlocksInBytes(this ushort length32BitBlocks)
        {
            return length32BitBlocks * 4.0F;
        }

        /// <summary>
        /// Always 0.5, since a ushort is half of a 32-bit block.
        /// </summary>
        public static float GetNumberOf32BitBlocks(this ushort value)
        {
            var ushortLength = GetLength(value);
            return ushortLength / 4.0F;
        }

        #endregion

        #region Float Methods

        /// <summary>
        /// Always 4 for a float.
        /// </summary>
        private static uint GetLength(float value)
        {
            return (uint)BitConverter.GetBytes(value).Length;
        }

        public static float Get32BitBlocksInBytes(this float length32BitBlocks)
        {
            return length32BitBlocks * 4.0F;
        }

        public static float GetNumberOf32BitBlocks(float value)
        {
            var floatLength = GetLength(value);
            return floatLength / 4.0F;
        }

        #endregion

        #region String Methods
        /// <summary>
        /// Counts one byte per character, because Encoding.ASCII maps each character to exactly one
        /// byte. Null gives 0. A non-null value must be a string or the cast throws.
        /// </summary>
        private static uint GetLength(object value)
        {
            if (value == null)
            {
                return 0;
            }

            return (uint)Encoding.ASCII.GetBytes((string)value).Length;
        }

        public static float GetNumberOf32BitBlocks(string value)
        {
            var length = GetLength(value);
            // Rounds up to whole blocks: 5 characters give 2 blocks, and null or empty gives 0.
            return (float)Math.Ceiling(length / 4.0F);
        }

        #endregion

        /// <summary>
        /// Inverts the bytes.
        /// </summary>
        /// <param name="value">The value as unsigned int</param>
        /// <returns>The unsigned int after byte inverting.</returns>
        public static uint InvertBytes(uint value)
        {
            var z = value & 0x000000FF;
            var y = value & 0x0000FF00;
            var x = value & 0x00FF0000;
            var w = value & 0xFF000000;
            // Swaps the byte order: 0x11223344 becomes 0x44332211.
            var invertedValue = ((z) << 24) + (y << 8) + (x >> 8) + (w >> 24);
            return invertedValue;
        }

        /// <summary>
        /// Inverts the bytes.
        /// </summary>
        /// <param name="value">The value as ushort.</param>
        /// <returns>The ushort after byte inverting.</returns>
        public static ushort InvertBytes(ushort value)
        {
            var b = value & 0xFF00;
            var a = value & 0x00FF;
            // Swaps the two bytes: 0x1234 becomes 0x3412.
            var i = (a << 8) + (b >> 8);
            return (ushort)i;
        }

        /// <summary>
        /// Inverts the bytes.
        /// </summary>
        /// <param name="value">The value as string.</param>
        /// <returns>The string after byte inverting.</returns>
        public static string InvertBytes(string value)
        {
            // Null, empty and whitespace-only strings are returned unchanged.
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            var array = value.ToCharArray();
            // Reverses the characters, not the encoded bytes.
            Array.Reverse(array);

            return new string(array);
        }

        /// <summary>
        /// Inverts the bytes.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The byte array value after byte inverting.</returns>
        public static byte[] InvertBytes(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            return data.Reverse().ToArray();
        }

        /// <summary>
        /// Invert byte array content in 32 bit blocks
        /// </summary>
        /// <param name="data">Data to invert</param>
        public static byte[] Invert32Blocks(byte[] data)
        {
            // Returns null for a null input or a length that is not a multiple of 4. An empty
            // array gives an empty result.
            if(data == null || (data.Length %4) != 0)
            {
                return null;
            }
            
            var blocks32Bits = data.Length / 4.0;

            var invertedData = new List<byte[]>();
            
            for (int i = 0; i < blocks32Bits; i++)
            {
                var invertedByte = new byte[4];
                invertedByte[0] = data[i * 4];
                invertedByte[1] = data[i * 4 + 1];
                invertedByte[2] = data[i * 4 + 2];
                invertedByte[3] = data[i * 4 + 3];

                // Each 4-byte group is reversed in place, while the groups keep their order: 01 02
                // 03 04 05 06 07 08 becomes 04 03 02 01 08 07 06 05.
                invertedData.Add(invertedByte.Reverse().ToArray());
            }

            return invertedData.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Gets the major part of the version.
        /// </summary>
        /// <param name="version">The version to decode.</param>
        /// <returns>Major version.</returns>
        public static byte GetMajor(uint version)
        {
            // BitConverter uses the platform byte order. On a little-endian machine index 3 is the
            // most significant byte, so 0x01020304 gives major 1 and minor 2.
            byte[] versionBytes = BitConverter.GetBytes(version);
            if(versionBytes.Length == 4)
            {
                return versionBytes[3];
            }
            return 0;
        }

        /// <summary>
        /// Gets the minor part of the version.
        /// </summary>
        /// <param name="version">The version to decode.</param>
        /// <returns>Minor version.</returns>
        public static byte GetMinor(uint version)
        {
            byte[] versionBytes = BitConverter.GetBytes(version);
            if (versionBytes.Length == 4)
            {
                return versionBytes[2];
            }
            return 0;
        }

        /// <summary>
        /// Gets the bit.
        /// </summary>
        /// <param name="b">b.</param>
        /// <param name="bitNumber">The bit number.</param>
        /// <returns>
        /// true if b has bit bitNumber; false otherwise.
        /// </returns>
        public static bool GetBit(this byte b, int bitNumber)
        {
            // An out-of-range bit number returns false instead of throwing.
            if (bitNumber < 0 || bitNumber >= 8)
            {
                return false;
            }

            return (b & (1 << bitNumber)) != 0;
        }

        /// <summary>
        /// Determines whether the version is supported in the acceptable versions list,
        /// by matching the major and minor parts.
        /// Does not check for patch version.
        /// </summary>
        /// <param name="supportedVersions">The supported versions.</param>
        /// <param name="version">The version to test.</param>
        /// <returns>true if version is supported; otherwise, false.</returns>
        public static bool IsVersionSupported(List<uint> supportedVersions, uint version)
        {
            // Only the major and minor bytes are compared, so any lower bytes may differ. An empty
            // list gives false, and a null list throws.
            byte queriedMajorVersion = GetMajor(version);
            byte queriedMinorVersion = GetMinor(version);

            foreach (uint versionInList in supportedVersions)
            {
                byte majorVersionInList = GetMajor(versionInList);
                byte minorVersionInList = GetMinor(versionInList);
                if (queriedMajorVersion == majorVersionInList && queriedMinorVersion == minorVersionInList)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
