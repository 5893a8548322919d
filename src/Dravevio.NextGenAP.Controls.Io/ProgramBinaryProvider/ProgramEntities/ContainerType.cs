namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities
{
    /// <summary>
    /// Type of a container in the program binary.
    /// </summary>
    public enum ContainerType : ushort
    {
        ProgramInfo = 0,
        Block = 1,
        Sequence = 2,
        Comments = 3,
        Extra = 4
    }
}
