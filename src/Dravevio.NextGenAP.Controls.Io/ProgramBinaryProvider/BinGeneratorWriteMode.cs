namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider
{
    /// <summary>
    /// Which containers of the program section are written.
    /// </summary>
    public enum BinGeneratorWriteMode
    {
        /// <summary>
        /// The block containers of a program without sequence states.
        /// </summary>
        ProgramProgramming,

        /// <summary>
        /// The default mode writes a program without sequence states.
        /// </summary>
        Default = ProgramProgramming,

        /// <summary>
        /// The block containers of the base program, then the sequence state containers.
        /// </summary>
        SequenceProgramming
    }
}
