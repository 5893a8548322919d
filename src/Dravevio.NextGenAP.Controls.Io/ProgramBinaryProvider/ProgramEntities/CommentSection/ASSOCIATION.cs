namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection
{
    /// <summary>
    /// What a comment is associated with.
    /// </summary>
    public enum ASSOCIATION : ushort
    {
        SEQ_STATE = 1,
        INPUT = 3
    }
}
