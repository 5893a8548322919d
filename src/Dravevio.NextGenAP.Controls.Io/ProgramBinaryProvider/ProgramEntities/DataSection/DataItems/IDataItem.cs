using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection.DataItems
{
    /// <summary>
    /// The details of a data section item.
    /// </summary>
    public interface IDataItem
    {
        void ProcessData(IoState input);

        uint CalculateSize();

        void WriteToFile(BinaryWriter writer);

        /// <summary>
        /// Parse must read exactly the fields WriteToFile writes, in the same order.
        /// </summary>
        void Parse(BinaryReader reader);
    }
}
