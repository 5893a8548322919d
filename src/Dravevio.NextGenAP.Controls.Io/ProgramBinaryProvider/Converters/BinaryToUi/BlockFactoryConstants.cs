namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.BinaryToUi
{
    /// <summary>
    /// Names of the mapper properties that hold the elements created by the block factory.
    /// </summary>
    public static class BlockFactoryConstants
    {
        /// <summary>
        /// The input IO elements created from the block definition file (BlockDefinitionFileBlockFactory.GetInputs).
        /// </summary>
        public const string InputIoElementTemplatesName = "InputIoElementTemplates";
    }
}
