/*
 * Builds block definition files byte by byte for the tests. Each static builder returns one piece
 * (pin, IO item, state, pin group, block or group) whose counts and length prefixes are worked out
 * from its own content. List appends a whole list to the instance buffer and counts it, and File
 * puts the header and that count in front, so every List call must come before File.
 * InUffContainer wraps a finished file in the container layout that the UFF stub reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// Writes block definition files (*.ebd) in the format BlockDefinitionParser reads, raw or in a UFF container.
/// </summary>
internal class BlockDefinitionFiles
{
    /// <summary>
    /// Lists collected so far; File copies them without clearing, so calling File a second time
    /// repeats them.
    /// </summary>
    private readonly MemoryStream _lists = new MemoryStream();
    private ushort _listCount;

    public static byte[] Pin(ushort pinType, string text)
    {
        return Concat(U16(pinType), U16(2), U16((ushort)text.Length), Encoding.ASCII.GetBytes(text));
    }

    /// <summary>
    /// The length prefix counts itself. For "Relay|DO1" the pin takes 15 bytes and the fixed fields
    /// 14, so the body is 29 bytes and the prefix is 31.
    /// </summary>
    public static byte[] IoItem(ushort pinType, string text, uint id, ushort addressType, uint address, uint initValue)
    {
        var body = Concat(Pin(pinType, text), U32(id), U16(addressType), U32(address), U32(initValue));
        return Concat(U16((ushort)(body.Length + 2)), body);
    }

    public static byte[] StateItem(uint sequenceId, string text)
    {
        var body = Concat(U32(sequenceId), U16(2), U16((ushort)text.Length), Encoding.ASCII.GetBytes(text));
        return Concat(U16((ushort)(body.Length + 2)), body);
    }

    /// <summary>
    /// A pin group has no length prefix; its pins are counted instead.
    /// </summary>
    public static byte[] PinGroupItem(ushort type, params byte[][] pins)
    {
        return Concat(U16(0), U16((ushort)pins.Length), U16(type), U16(0), Concat(pins));
    }

    public static byte[] BlockItem(ushort blockType, uint id, string name, byte[][] pinGroups, params byte[][] outputs)
    {
        var body = Concat(U16(blockType), U32(id), U32(1), U16((ushort)name.Length), Encoding.ASCII.GetBytes(name),
            U16((ushort)pinGroups.Length), Concat(pinGroups), U16((ushort)outputs.Length), Concat(outputs));
        return Concat(U16((ushort)(body.Length + 2)), body);
    }

    public static byte[] GroupItem(string name, params uint[] ids)
    {
        var body = Concat(U16(2), U16((ushort)name.Length), Encoding.ASCII.GetBytes(name), U16((ushort)ids.Length), Concat(ids.Select(U32).ToArray()));
        return Concat(U16((ushort)(body.Length + 2)), body);
    }

    /// <summary>
    /// The list header holds the type, the item count and the byte length of the items. Returning
    /// this lets lists be chained.
    /// </summary>
    public BlockDefinitionFiles List(ushort listType, params byte[][] items)
    {
        var content = Concat(items);
        var list = Concat(U16(listType), U16((ushort)items.Length), U32((uint)content.Length), content);
        _lists.Write(list, 0, list.Length);
        _listCount++;
        return this;
    }

    /// <summary>
    /// The file: version and memory size, the engine version 2 header when a block limit is given, then the lists.
    /// </summary>
    public byte[] File(uint version, uint memorySize, ushort? blockLimit = null, byte apConfig = 0)
    {
        // Without a block limit the header is the short form of two uints. With one, it grows by
        // the limit, two bytes and a zero uint.
        var header = blockLimit == null
            ? Concat(U32(version), U32(memorySize))
            : Concat(U32(version), U32(memorySize), U16(blockLimit.Value), new byte[] { 8, apConfig }, U32(0));
        return Concat(header, U16(_listCount), _lists.ToArray());
    }

    /// <summary>
    /// The layout is the magic, one section of type 7 with two data bytes, the end section with its
    /// flag byte, then the file, zlib-compressed when asked.
    /// </summary>
    public static byte[] InUffContainer(byte[] file, bool compressed)
    {
        var payload = compressed ? Ionic.Zlib.ZlibStream.CompressBuffer(file) : file;
        return Concat(new byte[] { (byte)'U', (byte)'F', (byte)'F', 0 }, U16(7), U32(2), new byte[] { 1, 2 },
            U16(0), U32(1), new byte[] { (byte)(compressed ? 1 : 0) }, payload);
    }

    /// <summary>
    /// BitConverter uses the machine's byte order, which is little-endian on the usual x86 and x64
    /// hosts.
    /// </summary>
    public static byte[] U16(ushort value) => BitConverter.GetBytes(value);

    public static byte[] U32(uint value) => BitConverter.GetBytes(value);

    public static byte[] Concat(params byte[][] parts) => parts.SelectMany(x => x).ToArray();
}
