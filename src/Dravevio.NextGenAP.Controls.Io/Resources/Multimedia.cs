namespace Dravevio.NextGenAP.Controls.Io.Resources
{
    /// <summary>
    /// Texts written to the program binary.
    /// </summary>
    internal static class Multimedia
    {
        /// <summary>
        /// Comment of a block input or diagram output: label header and label content, split again on '|' when loaded.
        /// </summary>
        internal const string verbalComment_DrawReferenceTo = "{0}|{1}";
    }
}
